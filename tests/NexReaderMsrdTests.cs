/*
 * Tests run the converter end to end. The first writes a two-channel recording in the layout
 * `MsrdFile` reads, converts it, and reads the .nex5 back field by field, seeking to the data
 * offsets stored in the variable headers. The second feeds a text file and checks that the failure
 * is reported as 250 or rethrown. The test class itself is the `IReporting` sink, collecting every
 * percent and keeping the last text; xUnit makes a new instance per test, so `_Reports` starts
 * empty each time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using NexFileCsharp;
using NexMcsReader;
using Xunit;

namespace MsrdToNex5App.Tests
{
    public class NexReaderMsrdTests : IReporting
    {
        private List<long> _Reports = new List<long>();
        private string _LastText;

        void IReporting.ReportProgress(long percentDone, string text)
        {
            _Reports.Add(percentDone);
            _LastText = text;
        }

        private static string ReadFixed(BinaryReader reader, int size)
        {
            // Drops the zero padding that `WriteFixed` puts after the ASCII text.
            return Encoding.ASCII.GetString(reader.ReadBytes(size)).TrimEnd('\0');
        }

        [Fact]
        public void ConvertWritesEveryChannelAsContinuousVariable()
        {
            string msrdPath = Path.GetTempFileName();
            string nex5Path = Path.ChangeExtension(msrdPath, ".nex5");
            using (BinaryWriter writer = new BinaryWriter(File.Create(msrdPath)))
            {
                writer.Write(Encoding.ASCII.GetBytes("MSRD"));
                writer.Write(2);
                writer.Write("El 12");
                writer.Write("uV");
                writer.Write(1000.0);
                writer.Write(3);
                writer.Write(1.5f);
                writer.Write(-2f);
                writer.Write(3.25f);
                writer.Write("Analog 1");
                writer.Write("mV");
                writer.Write(250.0);
                writer.Write(1);
                writer.Write(7f);
            }
            new NexReaderMsrd(this, false).ConvertMcsFileToNex5(msrdPath, nex5Path);
            // 0 and 50 come from i * 100 / 2 for channels 0 and 1, reported before each channel's
            // data; 100 follows once all data is written.
            Assert.Equal(new long[] { 0, 50, 100 }, _Reports);

            using (BinaryReader reader = new BinaryReader(File.OpenRead(nex5Path)))
            {
                Assert.Equal(894977358, reader.ReadInt32());
                Assert.Equal(501, reader.ReadInt32());
                reader.ReadBytes(256);
                // The file frequency is the highest channel rate, here 1000 rather than 250.
                Assert.Equal(1000.0, reader.ReadDouble());
                Assert.Equal(0L, reader.ReadInt64());
                Assert.Equal(2, reader.ReadInt32());
                Assert.Equal(0UL, reader.ReadUInt64());
                // End ticks are the longest channel in file-frequency ticks: max(3 * 1000 / 1000,
                // 1 * 1000 / 250) = max(3, 4) = 4.
                Assert.Equal(4L, reader.ReadInt64());
                reader.ReadBytes(56);
                string[] names = { "El 12", "Analog 1" };
                string[] units = { "uV", "mV" };
                double[] rates = { 1000.0, 250.0 };
                float[][] values = { new float[] { 1.5f, -2f, 3.25f }, new float[] { 7f } };
                ulong[] offsets = new ulong[2];
                for (int i = 0; i < 2; i++)
                {
                    Assert.Equal(5, reader.ReadInt32());
                    Assert.Equal(500, reader.ReadInt32());
                    Assert.Equal(names[i], ReadFixed(reader, 64));
                    // Kept so the data can be checked after all headers are read, since the data
                    // starts only past the last header.
                    offsets[i] = reader.ReadUInt64();
                    Assert.Equal(1UL, reader.ReadUInt64());
                    Assert.Equal(0, reader.ReadInt32());
                    Assert.Equal(1, reader.ReadInt32());
                    Assert.Equal(rates[i], reader.ReadDouble());
                    Assert.Equal(units[i], ReadFixed(reader, 32));
                    Assert.Equal(1.0, reader.ReadDouble());
                    Assert.Equal(0.0, reader.ReadDouble());
                    Assert.Equal((ulong)values[i].Length, reader.ReadUInt64());
                    // Skips the trailing 0.0 double and the 76 zero bytes of marker and fragment
                    // fields.
                    reader.ReadBytes(8 + 16 + 60);
                }
                Assert.Equal(356L + 2 * 244, reader.BaseStream.Position);
                for (int i = 0; i < 2; i++)
                {
                    // Offsets trace as 356 + 2 * 244 = 844 for the first channel, then 844 + 8 + 4
                    // * 3 = 864 for the second.
                    reader.BaseStream.Position = (long)offsets[i];
                    Assert.Equal(0, reader.ReadInt32());
                    Assert.Equal(0U, reader.ReadUInt32());
                    foreach (float value in values[i])
                        Assert.Equal(value, reader.ReadSingle());
                }
                // Nothing may follow the last channel's values.
                Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
            }
        }

        [Fact]
        public void FileThatIsNotMsrdIsReportedOrThrown()
        {
            string msrdPath = Path.GetTempFileName();
            string nex5Path = Path.ChangeExtension(msrdPath, ".nex5");
            File.WriteAllText(msrdPath, "plain text, not a recording");
            new NexReaderMsrd(this, false).ConvertMcsFileToNex5(msrdPath, nex5Path);
            // The header check fails inside `MsrdFile` before the output is created, so 250 is the
            // only report.
            Assert.Equal(new long[] { 250 }, _Reports);
            Assert.Contains("not an .msrd file", _LastText);
            // With throwing enabled the same `InvalidDataException` reaches the caller instead of
            // a report.
            Assert.Throws<InvalidDataException>(() =>
              new NexReaderMsrd(this, true).ConvertMcsFileToNex5(msrdPath, nex5Path));
            Assert.False(File.Exists(nex5Path));
        }
    }
}
