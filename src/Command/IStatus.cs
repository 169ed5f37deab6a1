/*
 * Tracks instrument state as lists of EStatus values. It checks required states, derives the
 * states a command result produces, updates a part's state and exposes autoloader readings such as
 * barcode, tube presence, bay and axis status. A second contract fills a short array with wave
 * data for a given channel count.
 */
using System.Collections.Generic;
using BelriZa.Command;

namespace BelriZa.Command
{
    public interface IStatus
    {
        bool CheckPreStatus(List<EStatus> listPreStatus);

        bool CheckStatus(List<EStatus> listStatus);

        List<EStatus> CommandStatus(CTG_Command cmd, CTG_Result result);

        List<EStatus> UpdateStatus(EPartment part, EStatus status);

        List<ErrorCode> ListErrCode { get; set; }

        List<EStatus> ListStatus { get; set; }


        List<EStatus> DependStatus(CTG_CommandList cmdList);






        #region XC60 AutoLoader Status
        string Barcode { get; }

        bool IsHaveTube { get; }
        EUniversalLoaderBayStatus BayStatus { get; }
        bool SwabPhotoCovered { get; }
        CTG_AutoLoaderAxisStatus AutoloaderAxisStatus { get; }

        #endregion

    }

    public interface IWaveDataRecevice
    {
        void ResetEvent();

        /// <summary> Receives the wave data. </summary>
        /// <param name="waveChannelCount"> Number of wave channels. </param>
        /// <param name="arrData">          [in,out] The array data. </param>
        /// <returns> True if it succeeds, false if it fails. </returns>
        bool ReceiveData(int waveChannelCount, ref short[] arrData);
    }
}
