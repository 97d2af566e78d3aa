/*
 * Contract for objects that print themselves into a given print element.
 */
namespace NormeZo.Printing
{
    public interface IPrintable
    {
        void Print(PrintElement element);
    }
}
