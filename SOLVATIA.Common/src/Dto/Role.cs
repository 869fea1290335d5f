namespace SOLVATIA.Common.Dto
{
    /// <summary>
    /// Role names kept as string constants, usable in attributes.
    /// </summary>
    public static class Role
    {
        public const string Admin = "Admin";
        public const string User = "User";
    }
}
