// Stand-in for the Multi Channel Systems reader of .msrd recordings, whose layout is not public
// and which no registry serves. It reads this plain layout instead, little-endian, as .NET's
// BinaryWriter writes it: the 4 ASCII bytes "MSRD"; an int32 channel count; then for each
// channel its label (string), its unit (string), its sampling rate in Hz (double), its sample
// count (int32), and that many float32 values in that unit.
using System.IO;
using System.Text;

namespace Msrd
{
    /// <summary>
    /// One channel of a recording.
    /// </summary>
    public class MsrdChannel
    {
        public string Label;
        public string Unit;
        public double SamplingRate;
        public float[] Values;
    }

    /// <summary>
    /// A recording read whole from an .msrd file.
    /// </summary>
    public class MsrdFile
    {
        public MsrdChannel[] Channels;

        public MsrdFile(string path)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "MSRD")
                    throw new InvalidDataException(path + " is not an .msrd file");
                Channels = new MsrdChannel[reader.ReadInt32()];
                for (int i = 0; i < Channels.Length; i++)
                {
                    MsrdChannel channel = new MsrdChannel();
                    channel.Label = reader.ReadString();
                    channel.Unit = reader.ReadString();
                    channel.SamplingRate = reader.ReadDouble();
                    channel.Values = new float[reader.ReadInt32()];
                    for (int j = 0; j < channel.Values.Length; j++)
                        channel.Values[j] = reader.ReadSingle();
                    Channels[i] = channel;
                }
            }
        }
    }
}
