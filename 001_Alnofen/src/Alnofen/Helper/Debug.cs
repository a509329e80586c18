/*
 * Print is the logging call the helpers use; it ignores whatever it is given.
 */
namespace Alnofen.Helper
{
    public static class Debug
    {
        public static void Print(object obj)
        {
        }
    } 
}
