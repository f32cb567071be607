/*
 * Holds the settings of one photo stock upload target: name, FTP address, account, an active flag
 * and a log, with attributes that drive their display in a PropertyGrid. The address setter
 * normalizes input into an FTP URI, isActive is shown through IsActiveTypeConverter, and Logs is
 * read-only in the grid and left out of XML serialization.
 */
using System;
using System.ComponentModel;

namespace JpegProp
{
    public class StockProperty
    {
        string pName;
        string pFtpAddress;
        string pUser;
        string pPass;
        bool pActive;
        string pLog;

        public StockProperty()
        {
        }

        /// <summary>
        /// The address is copied as stored, without passing through the Address setter again.
        /// </summary>
        public StockProperty(StockProperty p)
        {
            this.pName = p.Name;
            this.pFtpAddress = p.Address;
            this.pUser = p.User;
            this.pPass = p.Password;
            this.pActive = p.isActive;
            this.pLog = p.Logs;
        }
        public StockProperty(string name)
        {
            this.pName = name;
        }

        public override string ToString()
        {
            return pName;
        }
        [Description("Название фотостока")]
        [DisplayName("Наименование")]
        public string Name
        {
            get { return pName; }
            set { this.pName = value; }
        }
        [Description("Адрес ftp-сервера в формате: ftp://yourdomain.ru/folder")]
        [DisplayName("Адрес")]
        public string Address
        {
            get { return pFtpAddress; }
            set
            {
                try
                {
                    Uri tempFtp = new Uri(value);
                    this.pFtpAddress = tempFtp.ToString();
                }
                catch (Exception)
                {
                    this.pFtpAddress = Uri.UriSchemeFtp + "://" + value;

                }
            }
        }
        [Description("Название учетной записи для ftp фотостока")]
        [DisplayName("Имя пользователя")]
        public string User
        {
            get { return this.pUser; }
            set { this.pUser = value; }
        }
        [PasswordPropertyText(true)]
        [Description("Пароль учетной записи для ftp фотостока")]
        [DisplayName("Пароль")]
        public string Password
        {
            get { return pPass; }
            set { pPass = value; }
        }
        
        [TypeConverterAttribute(typeof(IsActiveTypeConverter))]
        [Description("True означает рабочее состояние, т.е. на этот фотосток будут копироваться фотографии\nFalse")]
        [DisplayName("Состояние")]
        public bool isActive
        {
            get { return this.pActive; }
            set { this.pActive = value; }

        }
        [ReadOnly(true)]
        [System.Xml.Serialization.XmlIgnore]
        public string Logs
        {
            get { return pLog; }
            set { pLog = value; }
        }
    }
}
