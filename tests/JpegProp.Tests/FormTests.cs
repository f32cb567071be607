/*
 * Builds real Form1 windows to check that the main window comes up with its photo grid, and that
 * the KeyWords property of JpegProperties edits through a multi-line drop-down text editor. A fake
 * editor service stands in for the grid's drop-down. It records whether the dropped control is
 * multi-line and appends text to it as if typed.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

// The forms of the tests share Stocks.xml and the WinForms thread state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JpegProp.Tests
{
    public class FormTests
    {
        [Fact]
        public void StartShowsMainWindowWithPhotoGrid()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                Assert.True(form.Visible);
                Assert.NotNull(form.Icon);
                // FindForm proves the grid is hosted inside this form.
                Assert.Same(form, form.propertyGridPhoto.FindForm());
                Assert.True(form.propertyGridPhoto.Visible);
            }
        }

        /// <summary>
        /// Types into the control that the editor drops down, as a user would.
        /// </summary>
        class TypingEditorService : IWindowsFormsEditorService, IServiceProvider
        {
            public bool Multiline;

            public object GetService(Type serviceType)
            {
                // The editor asks only for IWindowsFormsEditorService; any other service gets
                // null.
                return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            }

            public void DropDownControl(Control control)
            {
                Multiline = ((TextBox)control).Multiline;
                // Simulates typing; the editor is expected to return the control's text after the
                // drop-down closes.
                control.Text += "sun;";
            }

            public void CloseDropDown() { }

            public DialogResult ShowDialog(Form dialog) { return DialogResult.None; }
        }

        [Fact]
        public void KeyWordsEditIsMultiLineDropDownReturningTypedText()
        {
            using (Form1 form = new Form1())
            {
                form.propertyGridPhoto.SelectedObject = new JpegProperties();
                PropertyDescriptor keyWords = TypeDescriptor.GetProperties(form.propertyGridPhoto.SelectedObject)["KeyWords"];
                UITypeEditor editor = (UITypeEditor)keyWords.GetEditor(typeof(UITypeEditor));
                TypingEditorService service = new TypingEditorService();

                Assert.IsType<MultiLineTextEditor>(editor);
                Assert.Equal(UITypeEditorEditStyle.DropDown, editor.GetEditStyle(null));
                // The start value "sea;" plus the typed "sun;" gives "sea;sun;".
                Assert.Equal("sea;sun;", editor.EditValue(null, service, "sea;"));
                Assert.True(service.Multiline);
            }
        }
    }
}
