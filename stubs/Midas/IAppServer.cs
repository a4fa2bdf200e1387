// Stand-in for the interop assembly of the MIDAS COM type library, which no registry serves:
// only the IAppServer interface, with the members KSlMacon implements.
using System;

namespace Midas
{
    public interface IAppServer
    {
        object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref object Params, ref object OwnerData);
        object AS_DataRequest(String ProviderName, object Data);
        object AS_GetProviderNames();
        object AS_GetParams(String ProviderName, ref object OwnerData);
        object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData);
        void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData);
    }
}
