/*
 * Reads descriptive text, camera settings and GPS position from an image file's EXIF property
 * items into fields, exposes them as attributed properties, and writes the text tags back into the
 * file. LoadProperties opens the image and reads each tag in its own try block, so a missing or
 * malformed tag leaves only its own field unchanged; then it disposes the image. SaveProperties
 * reopens the file by the name LoadProperties stored, copies the image and its property items into
 * a new bitmap, overwrites the text tags and saves over the original as JPEG. Private helpers at
 * the end decode rational tag values.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

namespace JpegProp
{
    /// <summary>
    /// Класс для хранения основных свойств Jpeg файлов
    /// </summary>
    internal class JpegPropertiesBase
    {
        /// <summary>
        /// Cached tag values; after a first load a missing tag leaves its field null, zero or
        /// DateTime.MinValue.
        /// </summary>
        string pDesc;
        string pTitle;
        string pKeywords;
        string pCopyright;
        string pComment;
        string pAuthor;
        DateTime pOriginDateTime;
        /// <summary>
        /// Formatted display string built from the pixel dimensions, not read from a tag.
        /// </summary>
        string pSize;
        string pCamModel;
        string pAperture;
        string pFocusLen;
        string pExposureTime;

        string pFileName;
        /// <summary>
        /// Signed decimal degrees: negative means south for latitude and west for longitude.
        /// </summary>
        float pGPSLatitude;
        float pGPSLongitude;

        /// <summary>
        /// Image shared by load and save; each of them disposes it before returning.
        /// </summary>
        Image imgProxy;
        
        /// <summary>
        /// Leaves every field at its default, so SaveProperties throws at its first line until
        /// LoadProperties has stored a file name.
        /// </summary>
        public JpegPropertiesBase() { }

        public JpegPropertiesBase(string fName)
        {
            LoadProperties(fName);
        }

        public void LoadProperties(string fName)
        {
            try
            {
                // Image.FromFile keeps the file open until the Dispose at the end of this method.
                // If opening fails, the message is shown and every tag read below fails and is
                // swallowed, so only the file name changes.
                imgProxy = Image.FromFile(fName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            try
            {
                this.pFileName = fName;
            }
            catch { }

            try
            {
                // Text is decoded as UTF-8, which SetPropertyValue writes and which reads ASCII tags;
                // only the Windows keywords tag holds UTF-16 little-endian.
                this.pDesc = System.Text.Encoding.UTF8.GetString(imgProxy.GetPropertyItem(0x010E).Value);
            }
            catch { }

            try
            {
                this.pKeywords = System.Text.Encoding.Unicode.GetString(imgProxy.GetPropertyItem(0x9C9E).Value);
            }
            catch { }

            try
            {
                this.pTitle = System.Text.Encoding.UTF8.GetString(imgProxy.GetPropertyItem(0x0320).Value);
            }
            catch { }

            try
            {
                this.pCopyright = System.Text.Encoding.UTF8.GetString(imgProxy.GetPropertyItem(0x503B).Value);
            }
            catch { }

            try
            {
                this.pComment = System.Text.Encoding.UTF8.GetString(imgProxy.GetPropertyItem(0x9286).Value);
            }
            catch { }

            try
            {
                // The author is UTF-8 as above; the camera model is read as ASCII, so any non-ASCII
                // bytes become '?'.
                this.pAuthor = System.Text.Encoding.UTF8.GetString(imgProxy.GetPropertyItem(0x013B).Value);
            }
            catch { }

            try
            {
                // The shooting date is tag 0x9003, DateTimeOriginal. EXIF dates are ASCII
                // "yyyy:MM:dd HH:mm:ss" ending in NUL, which must be trimmed or ParseExact fails.
                this.pOriginDateTime = DateTime.ParseExact(System.Text.Encoding.ASCII.GetString(imgProxy.GetPropertyItem(0x9003).Value).TrimEnd(new char[] { '\0' }), "yyyy:MM:dd HH:mm:ss", null);
            }
            catch { }

            try
            {
                // Mega-pixels are counted in units of 1024 × 1024: 4000 x 3000 gives 12,000,000 /
                // 1,048,576 = 11.44, shown as "4000 x 3000 (11.44 Мпикс)". The "F" format follows
                // the current culture's decimal separator.
                this.pSize = imgProxy.Width.ToString() + " x " + imgProxy.Height.ToString() + " (" + ((double)imgProxy.Width * imgProxy.Height / 1024 / 1024).ToString("F") + " Мпикс)";
            }
            catch { }

            try
            {
                this.pCamModel = System.Text.Encoding.ASCII.GetString(imgProxy.GetPropertyItem(0x0110).Value);
            }
            catch { }

            try
            {
                // FNumber stored as 28/10 becomes 2.8 and is shown as "2.8".
                this.pAperture = PropertyToDouble(imgProxy.GetPropertyItem(0x829D).Value).ToString("G");
            }
            catch { }

            try
            {
                this.pFocusLen = PropertyToDouble(imgProxy.GetPropertyItem(0x920A).Value).ToString("G");
            }
            catch { }

            try
            {
                // Exposure is decoded as a signed rational, unlike the two tags above: 1/250 gives
                // 0.004.
                this.pExposureTime = ToRational(imgProxy.GetPropertyItem(0x829A).Value).ToString("G");
            }
            catch { }

            try
            {
                // Degrees, minutes and seconds are three rationals; south and west are negative.
                this.pGPSLatitude = (float)PropertyToDegrees(imgProxy.GetPropertyItem(0x0002).Value);
                // The reference tag is ASCII, so its first byte is compared with 'S'; a missing
                // reference tag throws after the latitude is set, leaving it positive.
                if (imgProxy.GetPropertyItem(0x0001).Value[0] == 'S') this.pGPSLatitude = -this.pGPSLatitude;
            }
            catch { }

            try
            {
                this.pGPSLongitude = (float)PropertyToDegrees(imgProxy.GetPropertyItem(0x0004).Value);
                if (imgProxy.GetPropertyItem(0x0003).Value[0] == 'W') this.pGPSLongitude = -this.pGPSLongitude;
            }
            catch { }
            // Releases the file handle so that SaveProperties can later overwrite the same path.
            if (imgProxy != null) imgProxy.Dispose();
        }

        /// <summary>
        /// Mutates and returns the very item it is given rather than a new one. A null string makes
        /// GetBytes throw, which the caller's try block catches, so that tag is skipped.
        /// </summary>
        System.Drawing.Imaging.PropertyItem SetPropertyValue(System.Drawing.Imaging.PropertyItem item, string str)
        {
            // Type 7 is the EXIF "undefined" byte type, so the UTF-8 bytes (UTF-16 for the Windows
            // keywords tag) are stored as they are, and Len must equal the new array length.
            item.Type = 0x07;
            item.Value = (item.Id == 0x9C9E ? System.Text.Encoding.Unicode : System.Text.Encoding.UTF8).GetBytes(str);
            item.Len = item.Value.Length;
            return item;
        }

         /// <summary>
         /// Сохранение свойств фотографии
         /// </summary>
        public void SaveProperties()
        {
            // Outside any try block: a missing file or null name throws out of the method before
            // anything is written.
            System.Drawing.Image img = System.Drawing.Image.FromFile(pFileName);
            // The Bitmap constructor copies the pixels, so the source image can be disposed below
            // while the copy is still used for saving.
            imgProxy = new Bitmap(img);
            // The property items are taken from the original image, copied onto the copy, which
            // has none, and reused as templates for the items written below.
            System.Drawing.Imaging.PropertyItem[] propItems = img.PropertyItems;
            foreach (System.Drawing.Imaging.PropertyItem item in propItems) imgProxy.SetPropertyItem(item);
            img.Dispose();
            System.Drawing.Imaging.PropertyItem propItem;

            #region StandartSave

            try
            {
                // Every block takes the same first item as a template and relabels its Id, so all
                // six writes share one PropertyItem instance. If the image has no items,
                // FirstOrDefault returns null and each block throws; only this first block reports
                // it.
                propItem = propItems.FirstOrDefault();
                propItem.Id = 0x010E;
                imgProxy.SetPropertyItem(SetPropertyValue(propItem, pDesc));
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }

            try
            {
                propItem = propItems.FirstOrDefault();
                propItem.Id = 0x9C9E;
                imgProxy.SetPropertyItem(SetPropertyValue(propItem, pKeywords));
            }
            catch { }

            try
            {
                propItem = propItems.FirstOrDefault();
                propItem.Id = 0x0320;
                imgProxy.SetPropertyItem(SetPropertyValue(propItem, pTitle));
            }
            catch { }

            try
            {
                propItem = propItems.FirstOrDefault();
                propItem.Id = 0x503B;
                imgProxy.SetPropertyItem(SetPropertyValue(propItem, pCopyright));
            }
            catch { }

            try
            {
                propItem = propItems.FirstOrDefault();
                propItem.Id = 0x9286;
                imgProxy.SetPropertyItem(SetPropertyValue(propItem, pComment));
            }
            catch { }

            try
            {
                propItem = propItems.FirstOrDefault();
                propItem.Id = 0x013B;
                imgProxy.SetPropertyItem(SetPropertyValue(propItem, pAuthor));
            }
            catch { }


            try
            {
                // The model is written back onto its own existing item; if the image has no model
                // tag, GetPropertyItem throws and nothing is written.
                imgProxy.SetPropertyItem(SetPropertyValue(imgProxy.GetPropertyItem(0x0110), pCamModel));
            }
            catch { }
            #endregion
            try
            {
                // Saving to the same path works only because the source image was disposed at the
                // top of this method. The copy is a memory bitmap, so the format is given.
                imgProxy.Save(pFileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // Disposing here leaves imgProxy pointing at a disposed bitmap until the next load.
            imgProxy.Dispose();
        }


        /// <summary>
        /// These attributes supply the caption, category and help text that a designer-style
        /// browser such as PropertyGrid displays; properties without a setter appear read-only
        /// there.
        /// </summary>
        [Description("Имя файла")]
        [DisplayName("Имя файла")]
        public string FileName
        {
            get { return pFileName; }
        }

        /// <summary>
        /// Shooting parameters are read-only and are never written back by SaveProperties.
        /// </summary>
        [Category("Параметры съемки")]
        [DisplayName("Выдержка")]
        [Description("Выдержка во время съемки")]
        public string ExposureTime
        {
            get { return pExposureTime; }
        }

        [Description("Фокусное расстояние")]
        [Category("Параметры съемки")]
        [DisplayName("Фокусное расстояние")]
        public string FocusLength
        {
            get { return pFocusLen; }
        }

        [Description("Значение диафрагмы во время снимка")]
        [Category("Параметры съемки")]
        [DisplayName("Диафрагма")]
        public string Aperture
        {
            get { return pAperture; }
        }

        [DisplayName("Камера")]
        [Description("Наименование и модель фотокамеры")]
        [Category("Параметры съемки")]
        public string CameraModel
        {
            get { return pCamModel; }
        }

        [Category("Параметры съемки")]
        [Description("Ширина и высота изображения в пикселях")]
        [DisplayName("Размер")]
        public string Resolution
        {
            get { return pSize; }
        }

        [DisplayName("Дата")]
        [Category("Параметры съемки")]
        [Description("Дата и время съемки")]
        public DateTime OriginalDate
        {
            // The setter changes only the field; SaveProperties writes no date tag.
            get { return pOriginDateTime; }
            set { pOriginDateTime = value; }
        }

        [DisplayName("Автор")]
        [Description("Перечень всех авторов через точку с запятой")]
        public string Author
        { get { return pAuthor; } set { pAuthor = value; } }

        [DisplayName("Комментарии")]
        [Description("Комментарии")]
        public string Comments
        { get { return pComment; } set { pComment = value; } }

        [Description("Авторское право")]
        [DisplayName("Авторское право")]
        public string Copyright
        { get { return pCopyright; } set { pCopyright = value; } }

        [Description("Название изображения")]
        [DisplayName("Название")]
        public string Title
        { get { return pTitle; } set { pTitle = value; } }

        [Description("Описание изображения")]
        [DisplayName("Описание")]
        public string Description
        { get { return pDesc; } set { pDesc = value; } }

        [DisplayName("Ключевые слова")]
        [Description("Перечень ключевых слов через точку с запятой")]
        public string KeyWords
        { get { return pKeywords; } set { pKeywords = value; } }

        /// <summary>
        /// Like longitude below, the setter only changes the field; SaveProperties writes no GPS
        /// tags.
        /// </summary>
        [DisplayName("Широта")]
        [Description("GPS широта места совершения снимка")]
        public float GPSLatitude
        { get { return pGPSLatitude; } set { pGPSLatitude = value; } }

        [DisplayName("Долгота")]
        [Description("GPS долгота места совершения снимка")]
        public float GPSLongitude
        { get { return pGPSLongitude; } set { pGPSLongitude = value; } }

        private double PropertyToDouble(byte[] bt)
        {
            // Reads one unsigned rational: the first four bytes are the numerator and the next
            // four the denominator, in the machine's byte order. Bytes beyond the first eight are
            // ignored.
            double numerator = BitConverter.ToUInt32(bt, 0);
            double denominator = BitConverter.ToUInt32(bt, 4);
            // Double division: a zero denominator yields infinity or NaN instead of throwing.
            return numerator / denominator;
        }

        /// <summary>
        /// Degrees, minutes and seconds, three rationals of 8 bytes each, as decimal degrees.
        /// </summary>
        private double PropertyToDegrees(byte[] bt)
        {
            // Example: 55/1, 45/1 and 1230/100 give 55 + 45/60 + 12.3/3600 = 55.7534 degrees. An
            // array shorter than 24 bytes makes BitConverter throw.
            return PropertyToDouble(bt) + PropertyToDouble(bt.Skip(8).ToArray()) / 60 + PropertyToDouble(bt.Skip(16).ToArray()) / 3600;
        }


        private uint[] ToURationalFraction(byte[] data)
        {
            byte[] b1 = new byte[4];
            byte[] b2 = new byte[4];
            Array.Copy(data, b1, 4);
            Array.Copy(data, 4, b2, 0, 4);
            uint num = ToUint(b1);
            uint den = ToUint(b2);
            return new uint[] { num, den };
        }

        private uint ToUint(byte[] data)
        {
            return BitConverter.ToUInt32(data, 0);
        }

        private double ToURational(byte[] data)
        {
            uint[] fraction = ToURationalFraction(data);
            return ((double)fraction[0]) / ((double)fraction[1]);
        }

        private int[] ToRationalFraction(byte[] data)
        {
            // Signed counterpart of the unsigned split: both halves are read as Int32, so a value
            // such as -1/3 keeps its sign.
            byte[] b1 = new byte[4];
            byte[] b2 = new byte[4];
            Array.Copy(data, b1, 4);
            Array.Copy(data, 4, b2, 0, 4);
            int num = ToInt(b1);
            int den = ToInt(b2);
            return new int[] { num, den };
        }

        private int ToInt(byte[] data)
        {
            return BitConverter.ToInt32(data, 0);
        }

        private double ToRational(byte[] data)
        {
            int[] fraction = ToRationalFraction(data);
            // A zero denominator yields infinity or NaN; ToString("G") then prints that symbol
            // rather than throwing.
            return ((double)fraction[0]) / ((double)fraction[1]);
        }
    }
}
