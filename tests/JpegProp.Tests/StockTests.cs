using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace JpegProp.Tests
{
    public class StockTests
    {
        [Fact]
        public void StateShowsAsWordsAndOnlyВключенIsTrue()
        {
            // The converter is taken from the property descriptor, as a property grid would get
            // it.
            TypeConverter converter = TypeDescriptor.GetProperties(typeof(StockProperty))["isActive"].Converter;

            Assert.Equal("Включен", converter.ConvertTo(true, typeof(string)));
            Assert.Equal("Отключен", converter.ConvertTo(false, typeof(string)));
            Assert.Equal(true, converter.ConvertFrom("Включен"));
            Assert.Equal(false, converter.ConvertFrom("Отключен"));
            // Only the exact word "Включен" means true; any other text, including "True", gives
            // false.
            Assert.Equal(false, converter.ConvertFrom("True"));
        }

        [Fact]
        public void AddressWithoutSchemeGetsFtpAndOneWithSchemeIsKept()
        {
            StockProperty stock = new StockProperty("Dreamstime");

            stock.Address = "upload.dreamstime.com/photos";
            Assert.Equal("ftp://upload.dreamstime.com/photos", stock.Address);
            stock.Address = "ftp://ftp.shutterstock.com/photos";
            Assert.Equal("ftp://ftp.shutterstock.com/photos", stock.Address);
        }

        [Fact]
        public void StocksComeFromBaseStocksAndAreKeptWithoutLogs()
        {
            string file = Path.Combine(Application.UserAppDataPath, "Stocks.xml");
            // Deleting the file makes the next Form1 build its list from the BaseStocks resource.
            File.Delete(file);
            try
            {
                using (Form1 form = new Form1())
                {
                    Assert.Equal(new[] { "Shutterstock", "Dreamstime", "Depositphotos" },
                        form.listBoxStocks.Items.Cast<object>().Select(o => o.ToString()));
                    // The form is shown first so that Close goes through FormClosing, which writes
                    // Stocks.xml.
                    form.Show();
                    form.stocks[1].User = "photographer";
                    form.stocks[1].isActive = true;
                    // Set only to prove, after reload, that Logs is not stored.
                    form.stocks[1].Logs = "226 Transfer complete.";
                    form.Close();
                }
                using (Form1 form = new Form1())
                {
                    Assert.Equal(3, form.stocks.Count);
                    Assert.Equal("Dreamstime", form.stocks[1].Name);
                    Assert.Equal("photographer", form.stocks[1].User);
                    Assert.True(form.stocks[1].isActive);
                    Assert.Null(form.stocks[1].Logs);
                }
            }
            finally
            {
                // Removed again so later tests start from the defaults.
                File.Delete(file);
            }
        }
    }
}
