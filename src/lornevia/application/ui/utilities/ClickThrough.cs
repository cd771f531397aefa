/*
 * Lets a strip control keep the click that activates its window: when the reply to the
 * mouse-activate message would activate the window and discard the click, it is changed to
 * activate and still deliver the click.
 */
using System;
using System.Windows.Forms;

namespace lornevia.application.ui.utilities
{
    public class ClickThrough
    {
        public static void WndProc(ref Message m)
        {
            // This only has effect after base processing has set m.Result, which is why callers
            // invoke it after base.WndProc.
            if (m.Msg == 33 && m.Result.ToInt32() == 2)
            {
                m.Result = new IntPtr(1);
            }
        }

        sealed class NativeConstants
        {
            public const int WM_MOUSEACTIVATE = 33;

            public const int MA_ACTIVATE = 1;

            public const int MA_ACTIVATEANDEAT = 2;

            private NativeConstants()
            {
            }
        }
    }
}
