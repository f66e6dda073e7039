using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Belrezo.Licensing.Tests
{
    /// <summary>
    /// Drives the modal dialogs that a call opens: each step, in turn, is tried on the visible forms
    /// until one takes it. Forms still open after the deadline are closed so the call returns.
    /// </summary>
    internal static class Dialogs
    {
        public static T Run<T>(Func<T> call, params Func<Form, bool>[] steps)
        {
            int next = 0;
            DateTime deadline = DateTime.Now.AddSeconds(30);
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                    {
                        if (DateTime.Now > deadline)
                            form.Close();
                        else if (next < steps.Length && steps[next](form))
                        {
                            next++;
                            break;
                        }
                    }
                };
                timer.Start();
                T result = call();
                Assert.Equal(steps.Length, next);
                return result;
            }
        }

        /// <summary>
        /// A step that fills the licence dialog through the action, then clicks the named button.
        /// </summary>
        public static Func<Form, bool> Licence(string button, Action<Form> fill = null)
        {
            return form =>
            {
                if (!(form is UI.LicenseForm))
                    return false;
                form.BeginInvoke((Action)(() =>
                {
                    fill?.Invoke(form);
                    ((Button)form.Controls[button]).PerformClick();
                }));
                return true;
            };
        }

        /// <summary>
        /// A step that notes a message box's text in messages and closes it.
        /// </summary>
        public static Func<Form, bool> Message(List<string> messages)
        {
            return form =>
            {
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text == null)
                    return false;
                messages.Add((string)text.GetValue(form));
                form.Close();
                return true;
            };
        }
    }
}
