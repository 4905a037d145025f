/*
 * Shows Expresso calculation errors to the user in a task dialog and returns their choice of
 * continue, interrupt or abort. The COM Error method calls the dialog handler directly. Native
 * callers can instead get a function pointer to the static delegate from get_ErrorProc.
 * set_ErrorProc may replace that delegate with a native function, which changes what get_ErrorProc
 * returns but not what Error calls.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Tekla.Structural.InteropAssemblies.ExprDataFilterLib;

namespace Tekla.Structural.Tedds.Expresso.Dialogs
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Tedds.Expresso.ErrorMessageBox")]
    [Guid("3015C45F-093C-435B-BC19-299D08A2934B")]
    [ComDefaultInterface(typeof(IExprErrorHandler))]
    [Description("Tedds Expresso Error Handler")]
    public class ExpressoErrorMessageBox : IExprErrorHandler
    {
        private delegate ExpressoReturn ErrorProcedure(IntPtr parent, ExprErrorType type, uint errorCode, [MarshalAs(UnmanagedType.LPWStr)] string context, [MarshalAs(UnmanagedType.LPWStr)] string description, [MarshalAs(UnmanagedType.LPWStr)] string expression, int optionFlags);

        /// <summary>
        /// The static field keeps the delegate alive, and the pointer from get_ErrorProc stays
        /// valid only while it is alive.
        /// </summary>
        private static ErrorProcedure _errorProc = ErrorHandler;

        [CLSCompliant(false)]
        public void Error(int parent, ExprErrorType type, uint errorCode, string context, string description, string expression, int optionFlags)
        {
            // The int handle is widened to IntPtr. Because Error returns void, the user's choice
            // is dropped on this path.
            ErrorHandler(new IntPtr(parent), type, errorCode, context, description, expression, optionFlags);
        }

        public IntPtr get_ErrorProc()
        {
            return Marshal.GetFunctionPointerForDelegate(_errorProc);
        }

        public void set_ErrorProc(ref int pVal)
        {
            IntPtr p = new IntPtr(pVal);
            // A zero pointer is ignored, so the current delegate stays in place.
            if (p != IntPtr.Zero) {
                _errorProc = Marshal.GetDelegateForFunctionPointer(p, typeof(ErrorProcedure)) as ErrorProcedure;
            }
        }

        private static ExpressoReturn ErrorHandler(IntPtr parent, ExprErrorType type, uint errorCode, string context, string description, string expression, int optionFlags)
        {
            // The activation context is disposed only after the dialog has closed.
            using (new Common.ThemingActivationContext()) {
                using (var taskDialog = new TaskDialog()) 
                {
                    taskDialog.OwnerWindowHandle = parent;
                    taskDialog.Caption = "Error";
                    taskDialog.Icon = TaskDialogStandardIcon.Error;
                    taskDialog.InstructionText = context;
                    taskDialog.Text = description;
                    taskDialog.DetailsExpandedText = expression;
                    taskDialog.ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter;

                    // Closing the dialog without clicking a command link leaves Continue as the
                    // result.
                    var result = ExpressoReturn.Continue;

                    AddCommand(taskDialog, "Continue", "Ignore the error and carry on", () => result = ExpressoReturn.Continue);
                    AddCommand(taskDialog, "Interupt", "Stop calculating and return results to the document", () => result = ExpressoReturn.Interrupt);
                    AddCommand(taskDialog, "Abort", "Abort calculation", () => result = ExpressoReturn.Abort);

                    // Show blocks until the dialog closes, so any clicked link has already set
                    // result by the time it returns.
                    taskDialog.Show();

                    return result;
                }
            }
        }

        /// <summary>
        /// These numeric values are what the native caller receives. ErrorHandler never returns
        /// Pause.
        /// </summary>
        private enum ExpressoReturn
        {
            Continue = 0,
            Abort = 1,
            Interrupt = 2,
            Pause = 3
        }

        private static void AddCommand(TaskDialog task, string name, string instruction, Action setter)
        {
            // The name is used as both the control name and the visible text.
            var cmd = new TaskDialogCommandLink(name, name, instruction);
            cmd.Click += (sender, e) => 
            { 
                // The setter runs before Close, so result is already set when Show returns.
                setter(); 
                task.Close(TaskDialogResult.CustomButtonClicked); 
            };
            task.Controls.Add(cmd);
        }
    }
}
