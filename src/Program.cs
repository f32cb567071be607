/*
 * Enables visual styles, makes controls default to GDI-based text rendering, then runs Form1 on
 * this thread until that window closes.
 */
using System;
using System.Windows.Forms;

namespace JpegProp
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
