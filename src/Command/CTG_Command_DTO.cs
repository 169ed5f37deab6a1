/*
 * Carries one command to or from the device as an ID, a direction marker, a result and an int
 * parameter list. Fill packs an outgoing command and stamps the send marker. Distill unpacks only
 * when the receive marker is set, so a DTO filled for sending is never unpacked.
 */
using System.Collections.Generic;
using CMN_Command;

namespace BelriZa.Command
{
	public class CTG_Command_DTO
	{
		private const int m_nDirectionSend = 0x0000FFFF;		
		private const int m_nDirectionRecv = 0x00FFFF00;

		private ECommand m_CmdID;
		public ECommand CmdID
		{
			set { m_CmdID = value; }
			get { return m_CmdID; }
		}
		
		private int m_Direction;
		public int Direction
		{
			set { m_Direction = value; }
			get { return m_Direction; }
		}

		private int m_Result;
		public int Result 
		{
			set { m_Result = value; }
			get { return m_Result; }
		}

		private List<int> m_listPara = new List<int>();
		private int m_nParaCount; 
		public int ParaCount
		{
			set { m_nParaCount = value; }
			get { return m_nParaCount; }
		}
		
		public List<int> ListPara
		{
			set { m_listPara = value; }
			get { return m_listPara; }
		}

		//DTO打包方法
		public void Fill(CTG_Command cmd)
		{
			m_CmdID = cmd.CmdType.CmdID;
			m_Direction = m_nDirectionSend;
			m_Result = 0x0000;
			// ParaCount is counted once here, so assigning ListPara later does not update it.
			m_nParaCount = cmd.ListPara.Count;
			m_listPara = cmd.ListPara;
		}
		

		//DTO解包方法
		public bool Distill(ref CTG_Result result)
		{
			// Any other direction returns false and leaves result untouched. On success the result
			// gets a new copy of the parameter list, so later changes to this DTO's list don't
			// reach it.
			if(m_Direction == m_nDirectionRecv)
			{
				result.CmdID = m_CmdID;
				result.Result = m_Result;

				result.ListResultPara = new List<int>(m_listPara);

				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
