/*
 * Reads the sample photo.jpg copied beside the test binaries and checks the values
 * JpegPropertiesBase takes from its EXIF data.
 */
using System;
using System.IO;
using Xunit;

namespace JpegProp.Tests
{
    public class PhotoTests
    {
        /// <summary>
        /// photo.jpg: description "Sea view", f/2.8, 1/250 s, taken 2020-05-06 07:08:09 and
        /// changed 2024-01-02, at 55°45'21" S 37°30' W.
        /// </summary>
        [Fact]
        public void BaseReadsShootingParametersFromExif()
        {
            JpegPropertiesBase photo = new JpegPropertiesBase(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "photo.jpg"));

            // The description may carry trailing NUL characters, so they are trimmed before
            // comparing.
            Assert.Equal("Sea view", photo.Description.TrimEnd('\0'));
            Assert.Equal(2.8, double.Parse(photo.Aperture));
            // 1/250 s = 0.004.
            Assert.Equal(0.004, double.Parse(photo.ExposureTime));
            Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), photo.OriginalDate);
            // 55 + 45/60 + 21/3600 = 55.755833; south makes it negative. Compared to 4 decimals.
            Assert.Equal(-55.755833, photo.GPSLatitude, 4);
            // 37°30' = 37.5; west makes it negative.
            Assert.Equal(-37.5, photo.GPSLongitude, 4);
        }
    }
}
