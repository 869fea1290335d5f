/*
 * Name and value pair for a single cookie.
 */
namespace SOLVATIA.Common.Dto
{
    public class Cookie
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
