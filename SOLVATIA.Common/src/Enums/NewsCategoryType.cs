/*
 * News categories; with no converter attribute they are serialized as numbers by default.
 */
namespace SOLVATIA.Common.Enums
{
    public enum NewsCategoryType
    {
        None = 0,
        News = 108550000,
        Horoscope = 108550001,
        Tips = 108550002,
        Poster = 108550003,
        SeasonalMenu = 108550004,
        Legislation = 108550005
    }
}
