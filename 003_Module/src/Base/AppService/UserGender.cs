namespace Base.AppService
{
    /// <summary>The gender ids the profile pages use: the order of their gender choices.</summary>
    public enum UserGender
    {
        Male = 0,
        Female = 1,
        Unknown = 2,
    }
}
