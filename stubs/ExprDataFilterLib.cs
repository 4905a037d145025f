// Stand-in for the host engine's COM interop assembly.
namespace Tekla.Structural.InteropAssemblies.ExprDataFilterLib
{
    public enum ExprErrorType { }

    public interface IExprErrorHandler
    {
        void Error(int parent, ExprErrorType type, uint errorCode, string context, string description, string expression, int optionFlags);
        System.IntPtr get_ErrorProc();
        void set_ErrorProc(ref int pVal);
    }
}
