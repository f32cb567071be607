/*
 * Keeps a list of stock-site entries and a currently opened JPEG, and connects them to the two
 * property grids. The constructor loads the entries from Stocks.xml, or builds defaults from a
 * semicolon-separated resource, and puts them into the list box; selecting one shows it in the
 * right grid. Opening a photo fills the left grid and enables Save and Upload. Upload sends the
 * file over FTP to every enabled entry and appends the reply to that entry's Logs. Closing the
 * form writes the list back. The list box holds the same objects as stocks, so grid edits change
 * what gets saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace JpegProp
{
    public partial class Form1 : Form
    {
        // Путь к открытой фотографии и её свойства
        string fileName;
        /// <summary>
        /// Null until a file is opened; Save and Upload stay disabled until then, so their handlers
        /// always find it set.
        /// </summary>
        JpegProperties photo;

        // Список фотостоков хранится между запусками в Stocks.xml (без Logs)
        internal List<StockProperty> stocks;
        readonly string stocksFile = Path.Combine(Application.UserAppDataPath, "Stocks.xml");
        /// <summary>
        /// One serializer serves both LoadStocks and Form1_FormClosing, so the file is read and
        /// written in the same shape.
        /// </summary>
        readonly XmlSerializer stocksSerializer = new XmlSerializer(typeof(List<StockProperty>));

        public Form1()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because LoadStocks fills listBoxStocks and selects
            // its first item.
            LoadStocks();
        }

        /// <summary>
        /// Читает список фотостоков из Stocks.xml, а при первом запуске создает его из BaseStocks
        /// </summary>
        private void LoadStocks()
        {
            // A missing file means first run; a file that fails to deserialize throws out of the
            // constructor.
            if (File.Exists(stocksFile))
            {
                using (FileStream fs = File.OpenRead(stocksFile))
                    stocks = (List<StockProperty>)stocksSerializer.Deserialize(fs);
            }
            else
            {
                stocks = new List<StockProperty>();
                foreach (string name in Properties.Resources.BaseStocks.Split(';'))
                    stocks.Add(new StockProperty(name));
            }
            // Setting SelectedIndex raises SelectedIndexChanged, which puts the first entry into
            // propertyGridStock.
            listBoxStocks.Items.AddRange(stocks.ToArray());
            if (listBoxStocks.Items.Count > 0)
                listBoxStocks.SelectedIndex = 0;
        }

        /// <summary>
        /// Копирует файл по FTP на каждый включенный фотосток и пишет ответ сервера в его Logs
        /// </summary>
        /// <param name="path">Полный путь к файлу</param>
        internal void UploadToStocks(string path)
        {
            string name = Path.GetFileName(path);
            foreach (StockProperty stock in stocks)
            {
                // Disabled entries get no request and no log line.
                if (!stock.isActive)
                    continue;
                string reply;
                // Each entry has its own catch, so a refused login or network error is logged as
                // the reply and the loop goes on to the next entry.
                try
                {
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(stock.Address.TrimEnd('/') + "/" + name);
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    request.Credentials = new NetworkCredential(stock.User, stock.Password);
                    byte[] data = File.ReadAllBytes(path);
                    using (Stream requestStream = request.GetRequestStream())
                        requestStream.Write(data, 0, data.Length);
                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                        reply = response.StatusDescription.Trim();
                }
                catch (Exception e)
                {
                    reply = e.Message;
                }
                // Logs may start as null; string concatenation treats null as empty. The line
                // reads "time name: reply".
                stock.Logs += DateTime.Now.ToString() + " " + name + ": " + reply + Environment.NewLine;
            }
            // The grid does not see the Logs change on its own, so it is redrawn to show the new
            // text.
            propertyGridStock.Refresh();
        }

        private void toolStripButtonOpen_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
                return;
            fileName = openFileDialog1.FileName;
            photo = new JpegProperties(fileName);
            propertyGridPhoto.SelectedObject = photo;
            toolStripButtonSave.Enabled = true;
            toolStripButtonUpload.Enabled = true;
        }

        private void toolStripButtonSave_Click(object sender, EventArgs e)
        {
            photo.SaveProperties();
        }

        private void toolStripButtonUpload_Click(object sender, EventArgs e)
        {
            UploadToStocks(fileName);
        }

        private void listBoxStocks_SelectedIndexChanged(object sender, EventArgs e)
        {
            propertyGridStock.SelectedObject = listBoxStocks.SelectedItem;
        }

        /// <summary>
        /// Assigning the item to its own slot makes the list box read ToString again.
        /// </summary>
        private void propertyGridStock_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Новое имя фотостока показывается в списке
            listBoxStocks.Items[listBoxStocks.SelectedIndex] = listBoxStocks.SelectedItem;
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // File.Create overwrites the previous file with the whole list, enabled or not.
            using (FileStream fs = File.Create(stocksFile))
                stocksSerializer.Serialize(fs, stocks);
        }
    }
}
