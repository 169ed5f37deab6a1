/*
 * Creates the cytometer object and hands out one shared restriction object; CreateInstrument
 * returns null for any type other than CytometerType.Cytometer.
 */
using CTG_Cytometer_RDC;
using CTG_Signal_RDC;

namespace BelriZa
{
	public class BelriZa_Factory
	{
        static BelriZa_Factory()
        {

        }

		/// <summary>
		/// Creates an instance of CTG_Cytomter
		/// </summary>
		/// <param name="cytometerType"></param>
		/// <returns></returns>
		public static ICytometer CreateInstrument(CytometerType cytometerType)
		{
			ICytometer cytometer =null;
			switch (cytometerType)
			{
				case CytometerType.Cytometer:
					cytometer = new CTG_Cytometer();
					break;
			}
			return cytometer;
		}

		/// <summary>
		/// Gets or sets FAS configuration information.
		/// </summary>
		public static FASConfigInfo FasConfigInfo { get; set; }

		/// <summary>
		/// Create cytometer restriction interface.
		/// </summary>
		/// <returns></returns>
		public static ICytometerRestriction CreateCytometerRestriction()
		{
			// The restriction is created on the first call and the same instance is returned
			// afterwards, so every caller shares its state.
			if (m_CytometerRestriction == null)
			{
				m_CytometerRestriction = new CTG_CytometerRestriction();
			}

			return m_CytometerRestriction;
		}
		
		/// <summary>
		/// Cytometer restriction interface.
		/// </summary>
		private static ICytometerRestriction m_CytometerRestriction;
	}
}
