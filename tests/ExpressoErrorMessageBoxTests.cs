/*
 * Tests the error handler by letting a WinForms timer find its modal dialog once the blocking call
 * is running. The timer records the dialog's owner and texts, then clicks a named command link or
 * closes the dialog. The private static _errorProc field is read by reflection to get the
 * callback's delegate type. It is restored after the test that replaces it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Tekla.Structural.InteropAssemblies.ExprDataFilterLib;
using Tekla.Structural.Tedds.Expresso.Dialogs;
using Xunit;

public class ExpressoErrorMessageBoxTests
{
    private static readonly FieldInfo ErrorProc = typeof(ExpressoErrorMessageBox).GetField("_errorProc", BindingFlags.NonPublic | BindingFlags.Static);
    private readonly IExprErrorHandler _handler = new ExpressoErrorMessageBox();
    private Form _owner;
    private string _texts;

    /// <summary>
    /// Must be called before the blocking call, because the timer only ticks inside that call's
    /// modal loop.
    /// </summary>
    private void PickOrClose(string link)
    {
        var timer = new Timer { Enabled = true };
        timer.Tick += (sender, e) => {
            // While no modal form is open, the timer keeps ticking; LastOrDefault takes the newest
            // one.
            var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
            if (dialog != null) {
                // Disposing first stops later ticks from acting on another dialog.
                timer.Dispose();
                var controls = dialog.Controls[0].Controls;
                _owner = dialog.Owner;
                // The first child is the layout panel. With caption "Error", a textless icon, then
                // "context", the result starts "Error||context".
                _texts = dialog.Text + string.Concat(controls.Cast<Control>().Select(c => "|" + c.Text));
                if (link == null) {
                    dialog.Close();
                } else {
                    ((Button)controls[link]).PerformClick();
                }
            }
        };
    }

    [Theory]
    [InlineData("Continue", 0)]
    [InlineData("Abort", 1)]
    [InlineData("Interupt", 2)]
    [InlineData(null, 0)]
    public void ErrorProcReturnsThePickedCommand(string link, int expected)
    {
        var proc = Marshal.GetDelegateForFunctionPointer(_handler.get_ErrorProc(), ErrorProc.FieldType);
        PickOrClose(link);
        // Arguments are boxed to the delegate's parameter types. Convert accepts whatever integer
        // type the callback returns.
        Assert.Equal(expected, Convert.ToInt32(proc.DynamicInvoke(IntPtr.Zero, 0, 0u, null, null, null, 0)));
    }

    [Fact]
    public void ErrorShowsTheReportOwnedByTheHostWindow()
    {
        var host = new Form();
        PickOrClose("Continue");
        _handler.Error(host.Handle.ToInt32(), 0, 7, "context", "description", "expression", 0);
        Assert.Same(host, _owner);
        Assert.StartsWith("Error||context|description|", _texts);
        Assert.EndsWith("|expression", _texts);
    }

    [Fact]
    public void SetErrorProcKeepsItOnNullAndReplacesItOtherwise()
    {
        // The field is static, so without this restore the replaced callback would carry into
        // other tests.
        var saved = ErrorProc.GetValue(null);
        try {
            var before = _handler.get_ErrorProc();
            int pointer = 0;
            _handler.set_ErrorProc(ref pointer);
            Assert.Equal(before, _handler.get_ErrorProc());
            // Any nonzero value will do; zero must keep the callback, and nonzero must replace it.
            pointer = 0x1000;
            _handler.set_ErrorProc(ref pointer);
            Assert.NotEqual(before, _handler.get_ErrorProc());
        } finally {
            ErrorProc.SetValue(null, saved);
        }
    }
}
