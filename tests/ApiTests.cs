/*
 * Tests for three parts of the API library. XMLImportExport must round-trip widget settings
 * through XML while the credentials stay encrypted until DecryptString is called. Translator must
 * pick a default title from the table of the thread's UI culture, and fall back to the given text
 * when there is no table or no entry. CMyBitmap must store a bitmap with transparent pixels as PNG
 * and one set to the BITMAP type as JPEG, and it must scale a whole bitmap or a region of it to
 * thumbnails. The translator tests change CurrentUICulture and restore it in finally, so later
 * tests on the same thread see the old culture.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Threading;
using SliderView.API;
using Xunit;

namespace SliderView.Tests
{
    public class XMLImportExportTests
    {
        [Fact]
        public void WidgetSettingsSurviveXmlWithEncryptedCredentials()
        {
            PopMailWidgetNS.Settings settings = new PopMailWidgetNS.Settings();
            settings.Server = "pop.example.test";
            settings.Port = 1995;
            // The credentials are encrypted before they go into the settings, so the XML written
            // by getXML holds only the encrypted form.
            settings.Username = XMLImportExport.EncryptString("alice");
            settings.Password = XMLImportExport.EncryptString("secret");

            // The round trip goes through getXML and Load with the settings type; Load returns
            // object, hence the cast.
            PopMailWidgetNS.Settings loaded = (PopMailWidgetNS.Settings)XMLImportExport.Load(typeof(PopMailWidgetNS.Settings), settings.getXML());

            Assert.Equal("pop.example.test", loaded.Server);
            Assert.Equal(1995, loaded.Port);
            // ListServerKey is never set in this test, so it pins "CUSTOM" as the value that comes
            // back for it after loading.
            Assert.Equal("CUSTOM", loaded.ListServerKey);
            Assert.Equal("alice", XMLImportExport.DecryptString(loaded.Username));
            Assert.Equal("secret", XMLImportExport.DecryptString(loaded.Password));
        }

        [Fact]
        public void UnreadableXmlLoadsAsNull()
        {
            // The XML is cut off after an opening tag, and Load must answer null for it rather
            // than throw.
            Assert.Null(XMLImportExport.Load(typeof(PopMailWidgetNS.Settings), "<Settings><Port>"));
        }

        [Fact]
        public void EncryptedTextDiffersAndDecryptsBack()
        {
            // The text includes a non-ASCII letter, so the test checks that the round trip keeps
            // full Unicode and not only ASCII.
            string stored = XMLImportExport.EncryptString("p@ssw0rd é");
            Assert.NotEqual("p@ssw0rd é", stored);
            Assert.DoesNotContain("p@ssw0rd", stored);
            Assert.Equal("p@ssw0rd é", XMLImportExport.DecryptString(stored));
        }

        [Fact]
        public void EmptyNullAndUnreadableTextDecryptToEmpty()
        {
            Assert.Equal("", XMLImportExport.EncryptString(null));
            Assert.Equal("", XMLImportExport.DecryptString(null));
            Assert.Equal("", XMLImportExport.DecryptString(""));
            // This is well-formed Base64 that EncryptString did not produce, and it must decrypt
            // to an empty string instead of throwing.
            Assert.Equal("", XMLImportExport.DecryptString("bm90IGVuY3J5cHRlZA=="));
        }
    }

    public class TranslatorTests
    {
        /// <summary>
        /// The culture is set before the Settings constructor runs, so the default title it assigns
        /// is the translated one. The finally block restores the culture even if the constructor
        /// throws.
        /// </summary>
        private static string titleInLanguage(string culture)
        {
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                return new ShortcutWidget.Settings().Title;
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }

        [Fact]
        public void ShortcutDefaultTitleComesFromTheTableOfTheUiLanguage()
        {
            Assert.Equal("Nouveau raccourci", titleInLanguage("fr-FR"));
        }

        [Fact]
        public void DefaultTextWithoutTableOrEntry()
        {
            // There is no German table, so the English default comes back.
            Assert.Equal("New shortcut", titleInLanguage("de-DE"));

            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
                // A French table exists but it has no such key, so the passed default "Default" is
                // returned.
                Assert.Equal("Default", Translator.GetTranslation(new ShortcutWidget.Settings(), "NoSuchKey", "Default", "Widget"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }

    public class CMyBitmapTests
    {
        private static Bitmap halves()
        {
            // Left half half-transparent red, right half opaque blue
            Bitmap bitmap = new Bitmap(40, 20, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            for (int x = 0; x < 40; x++)
                for (int y = 0; y < 20; y++)
                    bitmap.SetPixel(x, y, x < 20 ? Color.FromArgb(128, 255, 0, 0) : Color.FromArgb(255, 0, 0, 255));
            return bitmap;
        }

        private static void assertNear(Color expected, Color actual)
        {
            // Scaling blends neighbouring pixels and rounds them, so each channel may differ by up
            // to 7.
            Assert.True(Math.Abs(expected.A - actual.A) < 8 && Math.Abs(expected.R - actual.R) < 8
                && Math.Abs(expected.G - actual.G) < 8 && Math.Abs(expected.B - actual.B) < 8, expected + " / " + actual);
        }

        [Fact]
        public void AlphaBitmapIsStoredAsPngAndKeepsAlpha()
        {
            byte[] stored = new CMyBitmap().loadBitmap(halves()).getByte(90);
            // The first four bytes are the PNG signature. The picture has half-transparent pixels,
            // so it is stored as PNG at the default type even though a quality of 90 is passed.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, new[] { stored[0], stored[1], stored[2], stored[3] });

            Bitmap loaded = new CMyBitmap().loadBitmap(stored).getBitmap();
            Assert.Equal(new Size(40, 20), loaded.Size);
            // PNG is lossless, so the colours must match exactly, alpha included.
            Assert.Equal(Color.FromArgb(128, 255, 0, 0), loaded.GetPixel(5, 5));
            Assert.Equal(Color.FromArgb(255, 0, 0, 255), loaded.GetPixel(35, 5));
        }

        [Fact]
        public void BitmapIsStoredAsJpegAtTheQuality()
        {
            CMyBitmap bitmap = new CMyBitmap().loadBitmap(halves());
            bitmap.setAlphaType(CMyBitmap.MyBitmapType.BITMAP);
            byte[] best = bitmap.getByte(100);
            byte[] worst = bitmap.getByte(1);
            // 0xFF 0xD8 is the JPEG start-of-image marker. Quality 1 must give fewer bytes than
            // quality 100.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { best[0], best[1] });
            Assert.True(worst.Length < best.Length);

            Bitmap loaded = new CMyBitmap().loadBitmap(best).getBitmap();
            Assert.Equal(new Size(40, 20), loaded.Size);
            Color right = loaded.GetPixel(35, 10);
            // JPEG is lossy, so only a rough check is made. It is taken at x=35, away from the
            // colour edge at x=20, where blocks would blend red and blue.
            Assert.True(right.B > 200 && right.R < 60, right.ToString());
        }

        [Fact]
        public void ThumbnailHasTheAskedSizeAndRegion()
        {
            // All 40x20 pixels are squeezed into 8x6. The right column comes from the blue half
            // and the left column from the half-transparent red half.
            Bitmap whole = CMyBitmap.getThumbnail(halves(), 8, 6);
            Assert.Equal(new Size(8, 6), whole.Size);
            assertNear(Color.FromArgb(255, 0, 0, 255), whole.GetPixel(7, 3));
            assertNear(Color.FromArgb(128, 255, 0, 0), whole.GetPixel(0, 3));

            // The region starts at x=20, y=0 and has -1 for the last two arguments. The test
            // expects only the blue right half to be drawn, at both corners.
            Bitmap right = CMyBitmap.getThumbnail(halves(), 10, 10, 20, 0, -1, -1);
            Assert.Equal(new Size(10, 10), right.Size);
            assertNear(Color.FromArgb(255, 0, 0, 255), right.GetPixel(0, 0));
            assertNear(Color.FromArgb(255, 0, 0, 255), right.GetPixel(9, 9));

            // The region from (0,0), 20 wide and 20 high, is exactly the red left half.
            Bitmap left = CMyBitmap.getThumbnail(halves(), 4, 4, 0, 0, 20, 20);
            assertNear(Color.FromArgb(128, 255, 0, 0), left.GetPixel(3, 3));
        }
    }
}
