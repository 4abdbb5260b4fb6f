/*
 * Wraps a firmware image and serves it as numbered 128-byte packets for the upgrade data frames.
 * The constructor records BinFileValidator's verdict and sets Bags to the packet count, rounded
 * up. For a validated image, RemoveCheckHeader drops the first 128 bytes and recounts Bags, so
 * packets read before that call are counted against the full image.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dalvofen.Core.Models
{
    public class UpdateFile
    {
        List<byte> data;
        public UpdateFile(List<byte> bytes)
        {
            Validated = BinFileValidator.ValidateBinFile(bytes.ToArray());
            data = bytes;
            int bags = data.Count / 128;
            if (data.Count % 128 > 0)
            {
                bags++;
            }
            Bags = bags;

        }
        public void RemoveCheckHeader()
        {
            if (Validated)
            {
                data = data.Skip(128).ToList();
                int bags = data.Count / 128;
                if (data.Count % 128 > 0)
                {
                    bags++;
                }
                Bags = bags;
            }

        }
        /// <summary>
        /// 表示是否完整
        /// </summary>
        public bool Validated { get; set; }
        public int Bags;
        public int Count
        {
            get
            {
                return data.Count;
            }
        }
        /// <summary>
        /// Packets are numbered from 1: packet n covers bytes (n-1)*128 through n*128-1, with 0xFF
        /// filling past the end. Example: a 300-byte image has Bags 3, and packet 3 holds 44 data
        /// bytes followed by 84 bytes of 0xFF.
        /// </summary>
        public List<byte> this[int index]
        {
            get
            {
                List<byte> datas = new List<byte>();
                for (int i = (index - 1) * 128; i < index * 128; i++)
                {
                    if (i < data.Count)
                    {
                        datas.Add(data[i]);
                    }
                    else
                    {
                        datas.Add(0xFF);
                    }
                }
                return datas;
            }
        }
    }
}
