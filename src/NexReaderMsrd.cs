using System;
using System.IO;
using System.Text;

using Msrd;
using NexFileCsharp;

namespace NexMcsReader
{
    /// <summary>
    /// Converts a Multi Channel Systems recording (.msrd) into a .nex5 file, writing every
    /// channel as a continuous variable.
    /// </summary>
    public class NexReaderMsrd
    {
        private IReporting _Reporting;
        private bool _ThrowExceptions;

        public NexReaderMsrd(IReporting reporting, bool throwExceptions)
        {
            _Reporting = reporting;
            _ThrowExceptions = throwExceptions;
        }

        /// <summary>
        /// Converts the recording, reporting 0..100 as the channels are written. A failure is
        /// thrown when the reader was made to throw, else reported as 250 with its message.
        /// </summary>
        public void ConvertMcsFileToNex5(string msrdPath, string nex5Path)
        {
            try
            {
                WriteNex5(new MsrdFile(msrdPath).Channels, nex5Path);
            }
            catch (Exception ex)
            {
                if (_ThrowExceptions)
                    throw;
                _Reporting.ReportProgress(250, ex.Message);
            }
        }

        private void WriteNex5(MsrdChannel[] channels, string nex5Path)
        {
            double frequency = 0;
            long endTicks = 0;
            foreach (MsrdChannel channel in channels)
                frequency = Math.Max(frequency, channel.SamplingRate);
            foreach (MsrdChannel channel in channels)
            {
                endTicks = Math.Max(endTicks, (long)Math.Round(
                  channel.Values.Length * frequency / channel.SamplingRate));
            }
            using (BinaryWriter writer = new BinaryWriter(File.Create(nex5Path)))
            {
                // File header, 356 bytes.
                writer.Write(894977358);
                writer.Write(501);
                writer.Write(new byte[256]);
                writer.Write(frequency);
                writer.Write(0L);
                writer.Write(channels.Length);
                writer.Write(0UL);
                writer.Write(endTicks);
                writer.Write(new byte[56]);
                // Variable headers, 244 bytes each, then each variable's data in the same order.
                ulong offset = 356 + 244 * (ulong)channels.Length;
                foreach (MsrdChannel channel in channels)
                {
                    writer.Write(5);
                    writer.Write(500);
                    WriteFixed(writer, channel.Label, 64);
                    writer.Write(offset);
                    writer.Write(1UL);
                    writer.Write(0);
                    writer.Write(1);
                    writer.Write(channel.SamplingRate);
                    WriteFixed(writer, channel.Unit, 32);
                    writer.Write(1.0);
                    writer.Write(0.0);
                    writer.Write((ulong)channel.Values.Length);
                    writer.Write(0.0);
                    // Marker data type, marker fields, marker length, fragment index type: all 0.
                    writer.Write(new byte[16 + 60]);
                    offset += 8 + 4 * (ulong)channel.Values.Length;
                }
                for (int i = 0; i < channels.Length; i++)
                {
                    _Reporting.ReportProgress(i * 100 / channels.Length, channels[i].Label);
                    writer.Write(0);
                    writer.Write(0U);
                    foreach (float value in channels[i].Values)
                        writer.Write(value);
                }
            }
            _Reporting.ReportProgress(100, "");
        }

        /// <summary>
        /// Writes text as ASCII into a zero-padded field of the given size.
        /// </summary>
        private static void WriteFixed(BinaryWriter writer, string text, int size)
        {
            byte[] field = new byte[size];
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            Array.Copy(bytes, field, Math.Min(bytes.Length, size));
            writer.Write(field);
        }
    }
}
