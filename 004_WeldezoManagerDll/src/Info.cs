/*
 * Holds a fixed build identifier string as a public constant.
 */
namespace WeldezoManagerDll
{
    public class Info
    {
        public const string Build = "20220616-1754";

        public Info() { }
    }
}
