/*
 * Passes three command-line arguments (context, description, expression) to the error handler
 * twice: first through Error, then through the native callback it exposes, printing that
 * callback's integer result.
 */
using System;
using System.Runtime.InteropServices;
using Tekla.Structural.InteropAssemblies.ExprDataFilterLib;
using Tekla.Structural.Tedds.Expresso.Dialogs;

internal static class Program
{
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
    private delegate int ErrorProcedure(IntPtr parent, ExprErrorType type, uint errorCode, string context, string description, string expression, int optionFlags);

    private static void Main(string[] args)
    {
        IExprErrorHandler handler = new ExpressoErrorMessageBox();
        // At least three arguments are needed; fewer throws IndexOutOfRangeException.
        handler.Error(0, 0, 0, args[0], args[1], args[2], 0);
        var proc = Marshal.GetDelegateForFunctionPointer(handler.get_ErrorProc(), typeof(ErrorProcedure));
        Console.WriteLine(proc.DynamicInvoke(IntPtr.Zero, 0, 0u, args[0], args[1], args[2], 0));
    }
}
