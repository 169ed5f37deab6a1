/*
 * Loads command names and notes from an XML file and writes them onto the command types held by
 * the factory's shared CommandTypeManage. The private reader turns the file's first table into a
 * dictionary keyed by command ID. The public method then copies the name and note onto every
 * listed type whose ID appears in that dictionary. If the file cannot be read, nothing is changed.
 */
using System;
using System.Collections.Generic;
using CMN_Command;
using System.IO;
using System.Data;
using System.Xml;
using log4net;
using System.Reflection;


namespace BelriZa.Command
{
	/// <summary>
	/// Holds one row of the config file: the parsed command ID, its display name and its note.
	/// </summary>
	struct CytometerCommandConfigInfo
	{
		private ECommand m_CommandID;
		public ECommand CommandID 
		{
			set { m_CommandID = value; }
			get { return m_CommandID; }
		}

		private string m_CommandName;
		public string CommandName
		{
			set { m_CommandName = value; }
			get { return m_CommandName; }
		}

		private string m_CommandNote;
		public string CommandNote
		{
			set { m_CommandNote = value; }
			get { return m_CommandNote; }
		}
	}

	public class CTG_CytometerCommandConfigManage: ICytometerCommandConfigManage
	{
		private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private IDictionary<ECommand, CytometerCommandConfigInfo> ReadCytomererCommandConfig(string fileName)
		{
			Dictionary<ECommand, CytometerCommandConfigInfo> commandConfigDictionary = new Dictionary<ECommand, CytometerCommandConfigInfo>();
            DataSet dataSet = new DataSet();
            dataSet.Clear();
			try
			{
                FileInfo fi = new FileInfo(fileName);
                // The read-only attribute is cleared on the file itself before it is read. A
                // missing or locked file throws here and falls into the catch below.
                if (fi.IsReadOnly)
                {
                    fi.IsReadOnly = false; //设置文件属性为非只读
                }
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTD processing is turned off and there is no resolver, so the XML cannot pull in
                // outside entities or files.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(fileName, settings))
                {
                    dataSet.ReadXml(reader);
                }
			}
            catch 
			{
				// Any read failure gives null, which the caller takes to mean "change nothing".
				m_log.Error("Failed to read command config.");
				return null; 
            }
			if (dataSet.Tables.Count > 0)
			{
				// Only the first table is used, and columns are taken by position: ID, name, note.
				// A file with no tables gives an empty dictionary.
				foreach (DataRow commandConfigDataRow in dataSet.Tables[0].Rows)
				{
					CytometerCommandConfigInfo commandConfigInfo = new CytometerCommandConfigInfo();

					// This part is outside the try. An ID that is not an ECommand member name, an
					// empty cell cast to string, or a repeated ID (from Add) throws to the caller
					// instead of returning null.
					commandConfigInfo.CommandID = (ECommand)Enum.Parse(typeof(ECommand), (string)commandConfigDataRow[0]);
					commandConfigInfo.CommandName = (string)commandConfigDataRow[1];
					commandConfigInfo.CommandNote = (string)commandConfigDataRow[2];

					commandConfigDictionary.Add(commandConfigInfo.CommandID, commandConfigInfo);
				}
			}

            dataSet.Dispose();
			return commandConfigDictionary;
		}

		public void ReadCytomererCommandType(string fileName)
		{
			
			ICommandTypeManage commandTypeManage = CTG_Command_Factory.CommandTypeManage;
			IDictionary<ECommand, CytometerCommandConfigInfo> commandConfigDictionary = this.ReadCytomererCommandConfig(fileName);

			if (commandConfigDictionary != null)
			{
				List<CTG_CommandType> listCommandType = commandTypeManage.ListCommandType;
				for (int index = 0; index < listCommandType.Count; ++index)
				{
					CTG_CommandType commandType = listCommandType[index];
					// Types missing from the file keep their current name and note. Rows for IDs
					// that have no listed type are ignored.
					if (commandConfigDictionary.ContainsKey(commandType.CmdID))
					{
						CytometerCommandConfigInfo commandConfigInfo = commandConfigDictionary[commandType.CmdID];
						commandType.CmdName = commandConfigInfo.CommandName;
						commandType.CmdNote = commandConfigInfo.CommandNote; 
					}
				}
			}
		}
	}
}
