using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;

namespace JpegProp
{
    /// <summary>
    /// A PropertyGrid editor that opens a multi-line text box as a drop-down. KeyWords uses it.
    /// </summary>
    public class MultiLineTextEditor : UITypeEditor
    {
        private IWindowsFormsEditorService _editorService;

        //
        // Указываем, что наш класс работает как выпдающий список
        //
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        //
        // При вызове метода создаем TextBox и превращаем его в многострочный
        //
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            _editorService = (IWindowsFormsEditorService)provider.GetService(
                typeof(IWindowsFormsEditorService));
            TextBox txt = new TextBox();
            txt.Multiline = true;
            txt.ScrollBars = ScrollBars.Vertical;
            txt.Width = 250;
            txt.Height = 150;
            txt.BorderStyle = BorderStyle.None;
            txt.AcceptsReturn = true;
            txt.WordWrap = true;
            
            // A null value shows an empty box, and the result is then "" instead of null.
            txt.Text = value as string;
            // DropDownControl blocks until the drop-down closes, so txt.Text holds the edited
            // value afterwards, and the text box can then be disposed.
            _editorService.DropDownControl(txt);
            using (txt)
                return txt.Text;
        }
    }
}    
