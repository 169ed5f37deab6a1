/*
 * Declares lookups of command type definitions by ECommand, built from instrument info or read
 * from a named configuration file.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

using BelriZa.Command;
using BelriZa.HardWare;

namespace BelriZa.Command
{
    public interface ICommandTypeManage
    {
        CTG_CommandType GetCommandType(ECommand cmdID);

        void InitCommandType(CTG_Cytometer_RDC.CytometerInfo info);

        List<CTG_CommandType> ListCommandType { get; }
    }

    public interface ICytometerCommandConfigManage
    {
        void ReadCytomererCommandType(string fileName);
    }
}
