/*
 * Tests language loading. InitializeLanguage takes a callback that writes the text for a string id
 * into a native buffer and returns its length. The named texts must then read back what the
 * callback wrote.
 */
using MotionStudio.OscilloScope;
using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace MotionStudio.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void HostTextsReplaceTheDefaults()
        {
            var stopText = StringResource.StopText;
            try
            {
                // Written as Marshal.StringToHGlobalAuto would (UTF-16 on Windows, UTF-8 here); the
                // length returned is twice the character count.
                StringResource.InitializeLanguage((id, buffer, length) =>
                {
                    var text = "Text" + id;
                    var bytes = (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? Encoding.Unicode : Encoding.UTF8).GetBytes(text);
                    Marshal.Copy(bytes, 0, buffer, bytes.Length);
                    return text.Length * 2;
                });

                // For each checked resource, the callback produced "Text" followed by that
                // resource's id.
                Assert.Equal("Text" + StringResource.IDSTR_StopText, StringResource.StopText);
                Assert.Equal("Text" + StringResource.IDSTR_SingelFrameHighPrecisionText, StringResource.SingelFrameHighPrecisionText);
                Assert.Equal("Text" + StringResource.IDSTR_RamMutexTip, StringResource.RamMutexTip);
            }
            finally
            {
                // StopText is a shared static, so its old text is put back to keep other tests
                // unaffected.
                StringResource.StopText = stopText;
            }
        }

        [Fact]
        public void NullCallbackIsRefused()
        {
            // A null callback is rejected at once.
            Assert.Throws<ArgumentNullException>(() => StringResource.InitializeLanguage(null));
        }
    }
}
