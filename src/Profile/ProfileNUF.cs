namespace Profile
{
    /// <summary>
    /// The new-user flow: Completed once the first-time player has been through it.
    /// </summary>
    public class ProfileNUF
    {
        public bool Completed { get; set; }
    }
}
