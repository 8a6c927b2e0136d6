namespace LinkCommunication.Core.Request.Enum
{
    /// <summary>
    /// Enumeration des types de la requete
    /// </summary>
    public enum RequestType: int
    {
        Read = 'R',
        Write = 'W',
        Cmd = 'C',
        Update = 'U'
    }
}
