/*
 * Plain mutable holder for counters, rates and status values of one data exchange with the device;
 * every property reads and writes its backing field directly, with no checks or conversions.
 */
using System.Collections.Generic;

namespace BelriZa.Command
{
	public class CTG_DataType
	{
		/// <summary>
		/// Fields keep the language defaults (zero, or enum value 0) until a setter runs.
		/// </summary>
		private EDataType m_Type;
		private int m_Size;
		private int m_Total;
		private int m_AbortTotal;
		private int m_LostTotal;
		private int m_AbortPackage;
		private int m_LostPackage;
		private float m_fSpeed;
		private float m_fAbortScale;
		private int m_Error;
		private int m_DeviceStatus;
		/// <summary>
		/// It starts as an empty list, so ListStatusPara is never null unless a caller assigns
		/// null.
		/// </summary>
		private List<int> m_ListStatusPara = new List<int>();
		private EDeviceLogic m_DeviceLogic;
		private ECollectStatus m_CollectStatus;
		private int m_DelayTime;
		private int m_PackageID;

		public List<int> ListStatusPara
		{
			// The setter stores the caller's list reference itself, so later changes made through
			// that list show up here.
			set { m_ListStatusPara = value; }
			get { return m_ListStatusPara; }
		}

		public EDeviceLogic DeviceLogic
		{
			set { m_DeviceLogic = value; }
			get { return m_DeviceLogic; }
		}

		public ECollectStatus CollectStatus
		{
			set { m_CollectStatus = value; }
			get { return m_CollectStatus; }
		}

		public int DeviceStatus
		{
			set { m_DeviceStatus = value; }
			get { return m_DeviceStatus; }
		}

		public int DelayTime
		{
			set { m_DelayTime = value; }
			get { return m_DelayTime; }
		}

		public int Error
		{
			set { m_Error = value; }
			get { return m_Error; }
		}

		public int LostTotal
		{
			set { m_LostTotal = value; }
			get { return m_LostTotal; }
		}

		public int LostPackage
		{
			set { m_LostPackage = value; }
			get { return m_LostPackage; }
		}

		public float Speed
		{
			set { m_fSpeed = value; }
			get { return m_fSpeed; }
		}

		public float AbortScale
		{
			set { m_fAbortScale = value; }
			get { return m_fAbortScale; }
		}

		public EDataType Type
		{
			set { m_Type = value; }
			get { return m_Type; }
		}

		public int Size
		{
			set { m_Size = value; }
			get { return m_Size; }
		}

		public int Total
		{
			set { m_Total = value; }
			get { return m_Total; }
		}

		public int AbortTotal
		{
			set { m_AbortTotal = value; }
			get { return m_AbortTotal; }
		}

		public int AbortPackage
		{
			set { m_AbortPackage = value; }
			get { return m_AbortPackage; }
		}

		public int PackageID
		{
			set { m_PackageID = value; }
			get { return m_PackageID; }
		}
	};
}
