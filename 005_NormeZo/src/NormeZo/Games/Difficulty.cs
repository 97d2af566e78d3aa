namespace NormeZo.Games
{
    /// <summary>
    /// The index of the difficulty combo in GameMetaAdvancedOptions (Easy, Medium, Hard, Custom).
    /// The panels name it in different spellings; all of them mean this index.
    /// </summary>
    public enum Difficulty
    {
        EASY = 0,
        MEDIUM = 1,
        HARD = 2,
        INDIVIDUAL = 3,
        easy = 0,
        medium = 1,
        hard = 2,
        difficult = 3
    }

    /// <summary>
    /// The same index as int constants, so that a switch on the int Difficulty can name them.
    /// </summary>
    public static class Difficulties
    {
        public const int easy = 0;
        public const int medium = 1;
        public const int hard = 2;
        public const int Easy = 0;
        public const int Medium = 1;
        public const int Hard = 2;
        public const int Custom = 3;
    }

    /// <summary>
    /// The same index as the Street Police panel names it.
    /// </summary>
    public enum AdvancedOptionsDifficulty
    {
        EASY = 0,
        NORMAL = 1,
        HARD = 2,
        CUSTOM = 3
    }

    /// <summary>
    /// Holds the difficulty names of the car racing panel.
    /// </summary>
    public static class XmlGameWithParameters
    {
        public enum DifficultyOptions
        {
            Simple = 0,
            Medium = 1,
            Hard = 2,
            Custom = 3
        }
    }
}
