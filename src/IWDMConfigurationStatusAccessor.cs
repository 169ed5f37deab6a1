/*
 * Returns a named sub-template's status list; ClearCachDatas clears cached data.
 */
using System.Collections.Generic;

namespace BelriZa
{
    public interface IWDMConfigurationStatusAccessor
    {
        List<EWDMConfigurationStatus> GetStatus(string configName);

        void ClearCachDatas();
    }
}
