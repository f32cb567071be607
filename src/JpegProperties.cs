/*
 * Reads descriptive and shooting metadata of one JPEG file into fields shown through PropertyGrid
 * attributes, and writes the editable ones back into the same file. LoadProperties reads text
 * fields and the camera model through WPF metadata queries, then opens the file with
 * System.Drawing to read EXIF items such as date, size, aperture, focal length, exposure time and
 * GPS through GetPropertyValue and GetGpsPropertyValue. SaveProperties runs two passes: a WPF
 * JpegBitmapEncoder re-encodes the frame with cloned, edited metadata into a temp file copied over
 * the original, then System.Drawing reopens that result to set the date and GPS items built by
 * SetPropertyValue and SetGPSPropertyValue and saves again the same way. The private fields are
 * the state both methods share, and a save needs pFileName, which only LoadProperties sets. Most
 * steps sit in their own try, so one missing or malformed tag leaves the others intact.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.ComponentModel;

namespace JpegProp
{
    /// <summary>
    /// Свойства JPEG файла
    /// </summary>
    class JpegProperties
    {
        //
        // Закрытые переменные
        //

        string pDesc, pTitle, pKeywords, pCopyright, pComment, pAuthor;
        /// <summary>
        /// Stays at its default, DateTime.MinValue, when tag 36867 is missing or does not parse.
        /// SaveProperties then writes no date.
        /// </summary>
        DateTime pOriginDateTime;
        string pSize;// изображения
        string pCamModel;// камеры
        string pAperture;// диафрагма
        string pFocusLen;// фокуса
        string pExposureTime;// время выдержки
        /// <summary>
        /// Set by LoadProperties even when reading fails; SaveProperties opens, rewrites and
        /// overwrites this path.
        /// </summary>
        string pFileName;
        /// <summary>
        /// These hold decimal degrees built from the three rationals of GPS tags 2 and 4. They are
        /// 0 when the tag is absent, and SaveProperties then writes no tag.
        /// </summary>
        float pGPSLatitude;
        float pGPSLongitude;

        // Картинка System.Drawing для чтения и записи свойств EXIF
        System.Drawing.Image imgProxy;

        #region Конструкторы класса JpegProperties

        //
        // Конструкторы класса JpegProperties
        //

        public JpegProperties()
        {
        }

        /// <summary>
        /// Конструктор принимает полный путь к JPEG-файлу
        /// </summary>
        /// <param name="fName">Полный путь к JPEG-файлу</param>
        public JpegProperties(string fName)
        {
            // LoadProperties catches its own file errors, so this only shows what escapes it; the
            // object then keeps whatever fields were read before the failure.
            try
            {
                LoadProperties(fName);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region Закрытые методы
        //
        // Закрытые методы
        //

        /// <summary>
        /// Конвертирует свойства данного изображения
        /// </summary>
        /// <param name="item">Свойства изображения</param>
        /// <returns>Значение свойства</returns>
        private object GetPropertyValue(System.Drawing.Imaging.PropertyItem item)
        {
            string val;
            // The EXIF type decides the result: 1 is decoded as UTF-16 with trailing NULs trimmed,
            // 2 as ASCII with its terminator kept, 5 as the first rational turned into a float,
            // anything else as an empty string. The return type therefore varies, and callers
            // either cast it or call ToString.
            switch (item.Type) {
                case 1:
                    val = System.Text.Encoding.Unicode.GetString(item.Value,
                        0, item.Len);
                    if (val[val.Length-1]==0)
                    {
                        val = val.TrimEnd(new char[]{(char)0});
                    }
                    return val;
                case 2:
                    // The trailing NUL of an EXIF ASCII value stays in the string; the date reader
                    // drops it by taking only the first 19 characters.
                    val = System.Text.Encoding.ASCII.GetString(item.Value, 0, item.Len);
                    return val;
                case 5:
                    uint i1 = System.BitConverter.ToUInt32(item.Value, 0);
                    uint i2 = System.BitConverter.ToUInt32(item.Value, 4);
                    // Only the first rational is read, numerator from bytes 0-3 and denominator
                    // from bytes 4-7: 28/10 gives 2.8. A zero denominator gives Infinity or NaN
                    // rather than an exception.
                    float f = (float)i1 / (float)i2;

                    return f;
                default:
                    return "";
            }

        }

        /// <summary>
        /// Turns a GPS coordinate stored as three rationals, degrees, minutes and seconds at byte
        /// offsets 0, 8 and 16, into decimal degrees. Example: 55/1, 45/1, 21000/1000 gives 55 +
        /// 45/60 + 21/3600, about 55.7558. The result is never negative, because only unsigned
        /// values are read.
        /// </summary>
        private object GetGpsPropertyValue(System.Drawing.Imaging.PropertyItem item)
        {
            if (item.Type == 5)
            {
                uint i1 = System.BitConverter.ToUInt32(item.Value, 0);
                uint i2 = System.BitConverter.ToUInt32(item.Value, 4);
                float coord = (float)i1 / (float)i2;

                i1 = System.BitConverter.ToUInt32(item.Value, 8);
                i2 = System.BitConverter.ToUInt32(item.Value, 12);
                coord += (float)i1 / (float)i2 / 60;

                i1 = System.BitConverter.ToUInt32(item.Value, 16);
                i2 = System.BitConverter.ToUInt32(item.Value, 20);
                coord += (float)i1 / (float)i2 / 3600;

                return coord;
            }
            // Any other type yields a string, so the caller's float cast throws, its catch
            // swallows it and the coordinate field keeps its previous value.
            return "";
        }
        #endregion

        #region Системные свойства

        //
        // Системные свойства
        //

        /// <summary>
        /// Чтение полей из жесткого диска
        /// </summary>
        /// <param name="fName">Путь к файлу</param>
        public void LoadProperties(string fName)
        {
            FileStream inStream = null;
            try
            {
                // FileShare.Read lets other readers open the file while the WPF decoder reads the
                // text metadata from this stream.
                inStream = System.IO.File.Open(fName, System.IO.FileMode.Open,
                            System.IO.FileAccess.Read, System.IO.FileShare.Read);

                System.Windows.Media.Imaging.BitmapDecoder read_decoder =
                   System.Windows.Media.Imaging.BitmapDecoder.Create(inStream,
                   BitmapCreateOptions.IgnoreColorProfile,
                   BitmapCacheOption.Default);

                System.Windows.Media.Imaging.BitmapMetadata read_metadata =
                    (BitmapMetadata)read_decoder.Frames[0].Metadata;

                string tempKeywords = "";


                // Each query has its own empty catch, so a query or property that throws leaves
                // just that field unchanged and reading goes on.
                try
                {
                    pDesc = (string)read_metadata.GetQuery("/app13/irb/8bimiptc/iptc/caption");
                }
                catch
                {
                }

                try
                {
                    pTitle = (string)read_metadata.GetQuery("/app13/irb/8bimiptc/iptc/Object Name");
                }
                catch
                {
                }


                try
                {
                    // Keywords are joined with a trailing semicolon, e.g. sea and sky become
                    // "sea;sky;"; SaveProperties trims the edge separators and splits on ';' or
                    // ','.
                    foreach (string s in read_metadata.Keywords)
                    {
                        tempKeywords += s + ";";
                    }
                    pKeywords = tempKeywords;
                }
                catch
                {
                }

                try
                {
                    pCopyright = read_metadata.Copyright;
                }
                catch
                {
                }

                try
                {
                    pComment = read_metadata.Comment;
                }
                catch
                {
                }

                try
                {
                    // The same buffer is reused for authors, so it must be cleared first or the
                    // keywords would prefix the author list.
                    tempKeywords = "";
                    foreach (string s in read_metadata.Author)
                    {
                        tempKeywords += s + ";";
                    }
                    pAuthor = tempKeywords;
                }
                catch
                {
                }
                
                try
                {
                    pCamModel = read_metadata.CameraModel;
                }
                catch
                {
                }

                
                // The WPF stream is released here; imgProxy then keeps its own hold on the file
                // until the Dispose at the end of this method.
                inStream.Close();
                // Загрузка картинки
                imgProxy = System.Drawing.Image.FromFile(fName);

            }
            catch (Exception ex)
            {
                // After a failure the method still goes on to the EXIF reads below, each guarded
                // by its own catch.
                if (inStream != null)
                    inStream.Close();
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            try
            {
                // Recorded even if the reads above failed, so a later SaveProperties still targets
                // this path.
                pFileName = fName;
            }
            catch { }
            try
            {
                // Получение даты съемки по тегу 36867 (DateTimeOriginal)
                System.Globalization.CultureInfo invCulture = System.Globalization.CultureInfo.InvariantCulture;

                // The first 19 characters hold date and time separated by colons and a space,
                // which drops the ASCII terminator GetPropertyValue keeps; a shorter value or a
                // format mismatch ends in the catch and leaves pOriginDateTime unchanged.
                pOriginDateTime = DateTime.ParseExact(
                    ((string)GetPropertyValue(imgProxy.GetPropertyItem(36867))).Substring(0, 19),
                    "yyyy:MM:d H:m:s", invCulture);
            }
            catch { }
            try
            {
                // Megapixels use integer division by 1024 twice: 4000 x 3000 gives 12,000,000 /
                // 1,048,576 = 11 in the parentheses.
                pSize = imgProxy.Width.ToString() + " x " + imgProxy.Height.ToString() +
                     " (" + imgProxy.Height * imgProxy.Width / 1024 / 1024 + " Мпикс)";
            }
            catch { }
            try
            {
                // A missing tag makes GetPropertyItem throw and the field stays unset; a rational
                // 28/10 gives "f/2.8", with the decimal separator of the current culture.
                pAperture = "f/" + GetPropertyValue(imgProxy.GetPropertyItem(33437)).ToString();
            }
            catch { }
            try
            {
                // Same pattern as the aperture, e.g. 50/1 gives "50mm".
                pFocusLen = GetPropertyValue(imgProxy.GetPropertyItem(37386)).ToString() + "mm";
            }
            catch { }

            try
            {
                // The stored fraction is inverted for display: 1/250 is read as 0.004, and 1 /
                // 0.004 gives about 250, shown as "1/250". A non-rational item returns a string,
                // and the float cast throws into the catch.
                pExposureTime = "1/" +
                  (1 / (float)GetPropertyValue(imgProxy.GetPropertyItem(33434))).ToString();
            }
            catch { }
            try
            {
                // A tag whose type is not rational makes the cast throw; the catch then leaves the
                // field as it was.
                pGPSLatitude = (float)GetGpsPropertyValue(imgProxy.GetPropertyItem(2));
            }
            catch { }
            try
            {
                pGPSLongitude = (float)GetGpsPropertyValue(imgProxy.GetPropertyItem(4));
            }
            catch { }
            // Освобождение ресурсов, занятых картинкой
            imgProxy.Dispose();

        }


        /// <summary>
        /// Устанавоивает свойства в формате для Windows .net
        /// </summary>
        /// <param name="obj">свойство объекта</param>
        /// <param name="type">тип свойства объекта</param>
        /// <param name="id">индекс свойства объекта</param>
        /// <returns></returns>
        private PropertyItem SetPropertyValue(object obj, int type, int id)
        {
            // PropertyItem has no public constructor, so an uninitialized instance is created and
            // its Id, Type, Value and Len are filled in by hand.
            PropertyItem prop = (PropertyItem)System.Runtime.Serialization.FormatterServices
                             .GetUninitializedObject(typeof(PropertyItem));
            string t = "";
             // Only types 1, 2 and 5 are handled; any other type returns the item with none of its
             // fields set.
             switch (type)
             {
                 case 1:
                    t = (String)obj;
                    // A NUL terminator is appended if missing, so the 19-character date string
                    // becomes 20 ASCII bytes, and Len is taken from the encoded byte count.
                    if (t[t.Length-1] != 0)
                        t += '\0';
                    prop.Id = id;
                    prop.Type = 1;
                    prop.Value = System.Text.Encoding.Unicode.GetBytes(t);
                    prop.Len = prop.Value.Length;
                    break;

                 case 2:            // String type
                     t = (String)obj;
                    if (t[t.Length - 1] != 0)
                        t +='\0';
                     prop.Id = id;
                     prop.Type = 2;
                     prop.Value = System.Text.Encoding.ASCII.GetBytes(t);
                     prop.Len = prop.Value.Length;
                     break;

                 case 5:            // Rational type
                     prop.Id = id;
                     prop.Type = 5;
                     byte[] rational = new byte[8];
                     float val = (float)obj;
                     // Four decimal places are kept: 4.5 becomes 45000/10000. Convert.ToUInt32
                     // throws OverflowException for a negative value or one too large for a uint.
                     float numerator = (float)System.Math.Truncate(val * 10000);
                     float denominator = 10000;
                     System.BitConverter.GetBytes(Convert.ToUInt32(numerator)).CopyTo(rational, 0);
                     System.BitConverter.GetBytes(Convert.ToUInt32(denominator)).CopyTo(rational, 4);
                     prop.Value = rational;
                     prop.Len = rational.Length;
                     break;
             }
            return prop;
        }


        /// <summary>
        /// Inverse of GetGpsPropertyValue: splits decimal degrees into whole degrees, whole minutes
        /// and seconds and stores them as three rationals, 24 bytes in all, with denominators 1, 1
        /// and 1000.
        /// </summary>
        private PropertyItem SetGPSPropertyValue(object obj, int type, int id)
        {
            PropertyItem prop = (PropertyItem)System.Runtime.Serialization.FormatterServices
                             .GetUninitializedObject(typeof(PropertyItem));

            switch (type)
            {
                case 5:
                    // If a conversion throws, for a negative coordinate for instance, the catch
                    // returns the item with Id and Type set and no Value.
                    try
                    {
                        prop.Id = id;
                        prop.Type = 5;
                        byte[] rational = new byte[24];
                        float val = (float)obj;
                        float deg, min, sec;
                        float numerator;
                        float denominator;

                        // For 55.7558: deg = 55, min = Truncate(0.7558 * 60 = 45.348) = 45, sec =
                        // (0.7558 - 0.75) * 3600, about 20.88, stored as 20880/1000; float
                        // rounding may shift the last digit.
                        deg = (float)System.Math.Truncate(val);
                        min = (float)System.Math.Truncate((val - deg) * 60);
                        sec = (val - deg - min / 60) * 3600;
                        numerator = deg;
                        denominator = 1;
                        System.BitConverter.GetBytes(Convert.ToUInt32(numerator)).CopyTo(rational, 0);
                        System.BitConverter.GetBytes(Convert.ToUInt32(denominator)).CopyTo(rational, 4);

                        numerator = min;
                        denominator = 1;
                        System.BitConverter.GetBytes(Convert.ToUInt32(numerator)).CopyTo(rational, 8);
                        System.BitConverter.GetBytes(Convert.ToUInt32(denominator)).CopyTo(rational, 12);

                        numerator = (float)System.Math.Truncate(sec * 1000);
                        denominator = 1000;
                        System.BitConverter.GetBytes(Convert.ToUInt32(numerator)).CopyTo(rational, 16);
                        System.BitConverter.GetBytes(Convert.ToUInt32(denominator)).CopyTo(rational, 20);

                        prop.Value = rational;
                        prop.Len = rational.Length;
                    }
                    catch { }
                    break;
            }
            return prop;

        }

        /// <summary>
        /// сохранениие свойств на жесткий диск. При
        /// это система запишет все в тот же файл 
        /// </summary>
        public void SaveProperties()
        {
            FileStream FileStr=null;
            try
            {

                // BitmapCacheOption.None makes the decoder read pixels from FileStr on demand, so
                // the stream has to stay open until after encoder.Save.
                BitmapCreateOptions createOptions = BitmapCreateOptions.PreservePixelFormat |
                                                    BitmapCreateOptions.IgnoreColorProfile;
                FileStr = System.IO.File.Open(this.pFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                BitmapDecoder decoder = BitmapDecoder.Create(FileStr, createOptions,
                            BitmapCacheOption.None);

                // Decoder metadata is frozen, so a writable clone is edited and attached to the
                // new frame.
                BitmapMetadata metadata = (BitmapMetadata)
                   decoder.Frames[0].Metadata.Clone();

                uint addPadding = 2048;
                metadata.SetQuery("/app1/ifd/PaddingSchema:Padding", addPadding);
                metadata.SetQuery("/app1/ifd/exif/PaddingSchema:Padding", addPadding);
                metadata.SetQuery("/xmp/PaddingSchema:Padding", addPadding);

                // A field is written only when non-null, that is when it was loaded or set; an
                // empty string is still written. The title goes to both an IFD tag and the IPTC
                // Object Name.
                if (pTitle!=null)
                {
                    metadata.SetQuery("/app1/ifd/{ushort=40091}", pTitle);
                    metadata.SetQuery("/app13/irb/8bimiptc/iptc/Object Name", pTitle);
                }
                if (pComment!=null)
                    metadata.Comment = pComment;
                if (pDesc != null)
                {
                    metadata.Subject = this.pDesc;
                    metadata.SetQuery("/app13/irb/8bimiptc/iptc/caption", this.pDesc);
                }
                if (pCopyright != null)
                    metadata.Copyright = this.pCopyright;

                if (pAuthor != null)
                {

                    // The author text splits on commas or semicolons after edge separators are
                    // trimmed: "a;b;" gives ["a", "b"], while an empty string gives one empty
                    // entry. The same array goes to the IPTC by-line and an IFD tag.
                    string[] tempAuthors = this.pAuthor.Trim(',', ';').Split(',', ';');
                    // Вообще-то он один. Правда, он прописан в нескольких местах.
                    metadata.SetQuery("/app13/irb/8bimiptc/iptc/by-line", tempAuthors);
                    metadata.SetQuery("/app1/ifd/{ushort=40093}", tempAuthors);
                }

                if (pKeywords != null)
                {
                    // Keywords follow the same split, so a line break typed in the multi-line
                    // editor stays inside a keyword rather than separating two.
                    string[] tempKeywords = this.pKeywords.Trim(',', ';').Split(',', ';');
                    metadata.SetQuery("/app13/irb/8bimiptc/iptc/keywords", tempKeywords);
                }

                // The new frame reuses the decoded pixels, thumbnail and color contexts with the
                // edited metadata, so the image is encoded again as JPEG.
                encoder.Frames.Add(BitmapFrame.Create(
                                                    decoder.Frames[0],
                                                    decoder.Frames[0].Thumbnail,
                                                    metadata,
                                                    decoder.Frames[0].ColorContexts));

                // The encoder writes to a temp file because the source is still being read through
                // FileStr; only after FileStr is closed does File.Copy overwrite the original.
                string tempFilePath = System.IO.Path.GetTempFileName();
                using (FileStream tempFS = System.IO.File.Open(tempFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Write,System.IO.FileShare.Read))
                    encoder.Save(tempFS);

                FileStr.Close();
                System.IO.File.Copy(tempFilePath, this.pFileName, true);
                System.IO.File.Delete(tempFilePath);
            }
            catch (Exception e)
            {
                // On failure the message is shown and the second pass below still runs on whatever
                // file is at pFileName.
                if (FileStr != null)
                    FileStr.Close();
                System.Windows.Forms.MessageBox.Show(e.Message);
            }

          

            try
            {
                // Second pass: System.Drawing reloads the file just written to set the date and
                // GPS tags, which this method writes only through PropertyItem.
                imgProxy = System.Drawing.Image.FromFile(pFileName);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
                return;
            }
            try
            {
                // Written as 20 ASCII bytes. A date that never loaded is not written.
                if (this.pOriginDateTime != DateTime.MinValue)
                    imgProxy.SetPropertyItem(SetPropertyValue(this.pOriginDateTime.ToString("yyyy:MM:dd HH:mm:ss"), 2, 36867));
            }
            catch { }
            try
            {
                // Zero means not loaded or not set, so no tag is written; a real coordinate of
                // exactly 0 is treated the same.
                if (this.pGPSLatitude != 0)
                    imgProxy.SetPropertyItem(SetGPSPropertyValue(this.pGPSLatitude, 5, 2));
            }
            catch { }
            try
            {
                if (this.pGPSLongitude != 0)
                    imgProxy.SetPropertyItem(SetGPSPropertyValue(this.pGPSLongitude, 5, 4));
            }
            catch { }

            // imgProxy must be disposed before the copy, since an Image from FromFile keeps its
            // file locked until disposed.
            string tempFile = System.IO.Path.GetTempFileName();

            imgProxy.Save(tempFile);
            imgProxy.Dispose();


            System.IO.File.Copy(tempFile, this.pFileName, true);
            System.IO.File.Delete(tempFile);
        }
        #endregion

        #region Свойства класса JpegProperties
        //
        //Методы доступа
        //

        /// <summary>
        /// Полный путь к JPEG-файлу
        /// </summary>
        [Description("Имя файла"), DisplayName("Имя файла")]
        public string FileName {
            get { return pFileName; }
        }
        /// <summary>
        /// This and the next four properties, like FileName, have only getters, so PropertyGrid
        /// shows them read-only; they hold display strings built by LoadProperties and are never
        /// saved.
        /// </summary>
        [DisplayName("Выдержка"), Category("Параметры съемки"), Description("Выдержка во время съемки")]
        public string ExposureTime
        {
          get{ return this.pExposureTime; }
        }
        [DisplayName("Фокусное расстояние"), Description("Фокусное расстояние"),Category("Параметры съемки")]
        public string FocusLength
        {
          get{ return this.pFocusLen; }
        }
       [Description("Значение диафрагмы во время снимка"), DisplayName("Диафрагма"), Category("Параметры съемки")]
        public string Aperture
        {
          get{ return this.pAperture; }
        }
        [DisplayName("Камера"), Description("Наименование и модель фотокамеры"), Category("Параметры съемки")]
        public string CameraModel
        {
          get{ return this.pCamModel; }
        }

        [DisplayName("Размер"), Category("Параметры съемки"), Description("Ширина и высота изображения в пикселях")]
        public string Resolution
        {
            get { return this.pSize; }
        }

        /// <summary>
        /// SaveProperties writes this back as EXIF tag 36867.
        /// </summary>
        [Category("Параметры съемки"), DisplayName("Дата"), Description("Дата и время съемки")]
        public DateTime OriginalDate
        {
            get { return this.pOriginDateTime; }
            // DateTime.MinValue marks an unset date, so assigning it stops SaveProperties from
            // writing tag 36867.
            set { this.pOriginDateTime=value; }
        }
        [Description("Перечень всех авторов через точку с запятой"), DisplayName("Автор")]
        public string Author
        {
            get { return this.pAuthor; }
            set { this.pAuthor = value; }
        }
        [DisplayName("Комментарии"), Description("Комментарии")]
        public string Comments
        {
            get { return this.pComment; }
            set { this.pComment = value; }
        }
        [Description("Авторское право"), DisplayName("Авторское право")]
        public string Copyright
        {
            get { return this.pCopyright; }
            set { this.pCopyright = value; }
        }
        [Description("Название изображения"), DisplayName("Название")]
        public string Title
        {
            get { return this.pTitle; }
            set { this.pTitle = value; }
        }
        [Description("Описание изображения"), DisplayName("Описание")]
        public string Description
        {
            get { return this.pDesc; }
            set { this.pDesc = value; }
        }
        [Description("Перечень ключевых слов через точку с запятой (запятой)"), DisplayName("Ключевые слова")]
        [EditorAttribute(typeof(MultiLineTextEditor),
                typeof(System.Drawing.Design.UITypeEditor))]
        public string KeyWords
        {
            // Edited through MultiLineTextEditor; SaveProperties splits the text into separate
            // keywords on ';' or ','.
            get { return this.pKeywords; }
            set { this.pKeywords = value; }
        }
        [DisplayName("Широта")]
        [Description("GPS широта места совершения снимка")]
        public float GPSLatitude
        {
            get { return this.pGPSLatitude; }
            // Setting 0 here means SaveProperties writes no latitude tag; the same holds for
            // GPSLongitude.
            set { this.pGPSLatitude = value; }
        }
        [DisplayName("Долгота")]
        [Description("GPS долгота места совершения снимка")]
        public float GPSLongitude
        {
            get { return this.pGPSLongitude; }
            set { this.pGPSLongitude = value; }
        }
        #endregion 
    }
}
