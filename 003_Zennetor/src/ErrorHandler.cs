/*
 * Provides a static Report entry point for error messages; its body performs no action.
 */
namespace Zennetor
{
    public static class ErrorHandler
    {
        public static void Report(string msg)
        {
        }
    }
}
