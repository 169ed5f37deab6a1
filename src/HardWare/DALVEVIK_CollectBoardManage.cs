/*
 * Keeps the list of collect boards and writes it to and reads it from a formatter stream in a
 * versioned layout: a version, then a count, then each board on its own. ConstructDefaultDatas
 * resets the list to two in-use boards, and IsEqual compares two lists element by element in
 * order.
 */
using CTG_Cytometer_RDC.HardWare;
using CTG_Cytometer_RDC;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Timers;
using log4net;

namespace BelriZa.HardWare
{
    public class CTG_CollectBoardManage
    {
        public CTG_CollectBoardManage()
        {
            this.ListData = new List<CTG_CollectBoard>();
        }

        /// <summary>
        /// Replaces any existing boards with two boards, IDs 0 and 1, both marked in use.
        /// </summary>
        public void ConstructDefaultDatas()
        {
            this.ListData.Clear();
            int id = 0;
            CTG_CollectBoard collectBoard1 = new CTG_CollectBoard();
            collectBoard1.ID = id++;
            collectBoard1.Use = true;
            collectBoard1.Name = "Primary Collect Board";
            this.ListData.Add(collectBoard1);

            CTG_CollectBoard collectBoard2 = new CTG_CollectBoard();
            collectBoard2.ID = id++;
            collectBoard2.Use = true;
            collectBoard2.Name = "Secondary Collect Board";
            this.ListData.Add(collectBoard2);
        }

        public List<CTG_CollectBoard> ListData { get; set; }

        public void Serialize(IFormatter formatter, Stream stream)
        {
            // Layout: version 1, then the board count, then each board as a separate object.
            // Deserialize reads the same count back.
            int dataVersion = (int)EnumVersionData.DataVerssion1;
            formatter.Serialize(stream, dataVersion);
            int count = this.ListData.Count;
            formatter.Serialize(stream, count);

            for (int i = 0; i < count; i++)
            {
                formatter.Serialize(stream, ListData[i]);
            }
        }

        public void Deserialize(IFormatter formatter, Stream stream)
        {
            long _position = stream.Position;

            int dataVersion = 0;
            // The version is read before the list is cleared, so an unknown version throws and
            // leaves the current boards in place.
            dataVersion = (int)formatter.Deserialize(stream);
            switch (dataVersion)
            {
                case (int)EnumVersionData.DataVerssion1:
                    {
                        this.ListData.Clear();
                        int count = (int)formatter.Deserialize(stream);

                        for (int i = 0; i < count; i++)
                        {
                            this.ListData.Add((CTG_CollectBoard)formatter.Deserialize(stream));
                        }

                        break;
                    }
                default:
                    {
                        throw new System.Runtime.Serialization.SerializationException("Unreadable data version.");
                    }
            }
        }

        /// <summary>
        /// Order-sensitive: the same boards in a different order compare as not equal.
        /// </summary>
        public Boolean IsEqual(CTG_CollectBoardManage collectBoardManage)
        {
            if (ListData.Count != collectBoardManage.ListData.Count)
            {
                return false;
            }

            for (int i = 0; i < ListData.Count; i++)
            {
                if (!ListData[i].IsEqual(collectBoardManage.ListData[i]))
                {
                    return false;
                }
            }
            return true;
        }

    }

}
