namespace Quarara.JejuSport
{
    /// <summary>
    /// Values of the animator's Social parameter; they start at 1 because 0 means no emote.
    /// </summary>
    public enum SocialMotionType
    {
        Social_1 = 1,
        Social_2 = 2,
        Social_3 = 3,
        Social_4 = 4,
        Social_5 = 5,
        Social_6 = 6,
        Social_7 = 7,
        Social_8 = 8,
    }
}
