/*
 * Round-trips values through WinPlugin's file helpers. Values written by MetroBinaryWriter are
 * read back in the same order by MetroBinaryReader. A preference key is stored, read, and removed
 * again in BaseFunctions' preferences file.
 */
using System;
using System.IO;
using WinPlugin;
using Xunit;

public class WinPluginTests
{
    [Fact]
    public void MetroBinaryWriterFileReadsBackWithMetroBinaryReader()
    {
        string path = Path.GetTempFileName();
        DateTime when = new DateTime(2014, 3, 15, 10, 30, 0, DateTimeKind.Utc);
        var writer = new WinApp.MetroBinaryWriter(path);
        writer.WriteInt32(42);
        writer.WriteInt64(5000000000L);
        writer.WriteBoolean(true);
        writer.WriteSingle(1.5f);
        writer.WriteDateTime(when);
        writer.WriteTimeSpan(TimeSpan.FromMinutes(90));
        writer.Close();

        var reader = new WinApp.MetroBinaryReader(path);
        // 33 bytes: Int32 and Single take 4 each, the boolean 1, and Int64, DateTime and TimeSpan
        // 8 each. So the values are laid end to end with nothing between them.
        Assert.Equal(4 + 8 + 1 + 4 + 8 + 8, reader.getBaseStreamLenght());
        // Reads must follow the write order, since the file holds no field markers.
        Assert.Equal(42, reader.ReadInt32());
        Assert.Equal(5000000000L, reader.ReadInt64());
        Assert.True(reader.ReadBoolean());
        Assert.Equal(1.5f, reader.ReadSingle());
        Assert.Equal(when, reader.ReadDateTime());
        Assert.Equal(TimeSpan.FromMinutes(90), reader.ReadTimeSpan());
        reader.Close();
        WinApp.DeleteFile(path);
    }

    [Fact]
    public void PreferenceIsReadBackAndRemoved()
    {
        // A new file name on each run means no key from an earlier run can be present; the file is
        // deleted at the end.
        BaseFunctions.PreferencesFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        BaseFunctions.SetStringToPreferences("sub:42", "03/15/2014 10:30:00");
        Assert.True(BaseFunctions.isPreferencesContainsKey("sub:42"));
        Assert.Equal("03/15/2014 10:30:00", BaseFunctions.GetStringFromPreferences("sub:42", "none"));

        BaseFunctions.RemoveStringFromPreferences("sub:42");
        Assert.False(BaseFunctions.isPreferencesContainsKey("sub:42"));
        // Once the key is removed, the given default comes back.
        Assert.Equal("none", BaseFunctions.GetStringFromPreferences("sub:42", "none"));
        File.Delete(BaseFunctions.PreferencesFile);
    }
}
