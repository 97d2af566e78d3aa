/*
 * Holds a single integer constant, Level, set to 10.
 */
namespace WELDEZO
{
    public class Log
    {
        public const int Level = 10;
    }
}
