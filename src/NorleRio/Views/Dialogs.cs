/*
 * Builds Android alert dialogs with a title, a message and up to three buttons. The three shorter
 * overloads pass nulls for the parts they leave out, and each ends in the nine-argument overload.
 * That overload adds a button only when its text is non-empty, so a null or empty text drops the
 * button along with its handler. Every dialog is built non-cancelable and is returned without
 * being shown, so the caller must call Show on it.
 */
using System;
using Android.App;
using Android.Content;

namespace NorleRio.Views
{
    public class Dialogs
    {
        #region ctor
        public Dialogs()
        {
        }
        #endregion

        #region public functions
        // neutral btn only
        public static AlertDialog ShowAlertDialog(Context context, string title, string message, string buttonText)
        {
            // The text goes in the neutral slot, which is the only button; with no handler,
            // tapping it just closes the dialog.
            return ShowAlertDialog(context, title, message, null, buttonText, null, null, null, null);
        }

        // neutral btn with handler
        public static AlertDialog ShowAlertDialog(Context context, string title, string message, string buttonText, EventHandler<DialogClickEventArgs> handler)
        {
            return ShowAlertDialog(context, title, message, null, buttonText, null, null, handler, null);
        }

        // positive & neutral btns only
        public static AlertDialog ShowAlertDialog(Context context, string title, string message, string positiveBtnText, string neutralBtnText, EventHandler<DialogClickEventArgs> positiveHandler, EventHandler<DialogClickEventArgs> neutralHandler)
        {
            return ShowAlertDialog(context, title, message, positiveBtnText, neutralBtnText, null, positiveHandler, neutralHandler, null);
        }

        public static AlertDialog ShowAlertDialog(Context context, string title, string message, string positiveBtnText, string neutralBtnText, string negativeBtnText, EventHandler<DialogClickEventArgs> positiveHandler, EventHandler<DialogClickEventArgs> neutralHandler, EventHandler<DialogClickEventArgs> negativeHandler)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(context);

            builder.SetTitle(title);
            builder.SetMessage(message);
            // Back presses and outside taps do not close the dialog. If all three texts are empty,
            // no button appears and the user cannot close it.
            builder.SetCancelable(false);

            // positive btn
            if (!string.IsNullOrEmpty(positiveBtnText))
            {
                // The handler may be null, in which case the button only closes the dialog.
                builder.SetPositiveButton(positiveBtnText, positiveHandler);
            }

            // neutral btn
            if (!string.IsNullOrEmpty(neutralBtnText))
            {
                builder.SetNeutralButton(neutralBtnText, neutralHandler);
            }

            // negative btn
            if (!string.IsNullOrEmpty(negativeBtnText))
            {
                builder.SetNegativeButton(negativeBtnText, negativeHandler);
            }

            return builder.Create();
        }
        #endregion
    }
}
