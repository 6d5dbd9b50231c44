/*
 * Declares the WCF service contract through which a client drives a bandwidth-management service:
 * runtime setup and teardown, adapter queries, bandwidth limits and per-rule settings. Rules are
 * addressed by opaque UInt64 values, and the signatures chain them: the value from SvcGetRuleTable
 * feeds SvcGetTableRow, its result feeds SvcGetFirstRule, and SvcGetNextRule steps from one rule
 * value to the next. Results come back as return values or through ref parameters, which WCF
 * carries to the service and back in the reply.
 */
using System;
using System.ServiceModel;

namespace Dragon
{
    /// <summary>
    /// Int-backed status codes, with UNDEFINED set to 0xff (255); the operations below return raw
    /// UInt32 or bool rather than this type.
    /// </summary>
    public enum SvcRType : int
    {
        NOSERVICE = 0,
        SUCCEED = 1,
        UNDEFINED = 0xff
    }

    /// <summary>
    /// ServiceContract makes the interface a WCF contract; only members marked OperationContract
    /// can be called remotely, and every member here carries that mark.
    /// </summary>
    [ServiceContract]
    public interface RtBWSvcInterface
    {
        [OperationContract]
        string ReverseString(string value);

        [OperationContract]
        bool IsSvcAvaiable();

        //Init Runtime Environment
        [OperationContract]
        UInt32 InitRuntime();

        //Get Adapter Count
        [OperationContract]
        byte SvcGetAdapterCount();

        /// <summary>
        /// Because MappingArray is ref, the array the client sends is serialized to the service,
        /// and the service's version replaces it on return; nMaxSize travels alongside as a plain
        /// value.
        /// </summary>
        [OperationContract]
        void SvcMapping2EnableAdapter(int nMaxSize, ref int[] MappingArray);

        [OperationContract]
        //To know whether or not CrossFire can support / complatible
        UInt32 SvcIsCrossFireSupported();

        //Whether or not Crossfire has been enabled
        [OperationContract]
        bool SvcIsCrossFireEnabled();

        //Get Max Download & Upload Bandwidth Information
        [OperationContract]
        void SvcGetBandwidthInfo(ref UInt32 nMaxDN, ref UInt32 nMaxUP);

        //Set Bandwidth
        [OperationContract]
        void SvcSetBandwidth(UInt32 nMaxDN, UInt32 nMaxUP);

        //Get the rule table's memory
        [OperationContract]
        UInt64 SvcGetRuleTable();

        //Get Some specified Row in Rule Table
        [OperationContract]
        UInt64 SvcGetTableRow(UInt64 pqRuleTable, UInt32 nRow);

        //Get First Rule in the rule Row
        [OperationContract]
        UInt64 SvcGetFirstRule(UInt64 pqRuleRow);

        /// <summary>
        /// The psrRule parameters take the same UInt64 type that SvcGetFirstRule and SvcGetNextRule
        /// return.
        /// </summary>
        [OperationContract]
        bool SvcIsPsrRuleConnExist(UInt64 psrRule);
        [OperationContract]
        bool SvcIsShown(UInt64 psrRule);
        /// <summary>
        /// ProcessName and ProcessPath are ref StringBuilders, so text the service writes into them
        /// reaches the caller only through the WCF reply, not through shared memory.
        /// </summary>
        [OperationContract]
        bool SvcGetProcessNameByRule(UInt64 psrRule, ref System.Text.StringBuilder ProcessName, ref System.Text.StringBuilder ProcessPath);
        [OperationContract]
        void SvcSetRulePosition2End(UInt64 psrRule);
        [OperationContract]
        UInt64 SvcGetNextRule(UInt64 psrRule);

        [OperationContract]
        bool SvcIsRtDefDNSRule(UInt64 psrRule);
        [OperationContract]void SvcSetRulePriority(UInt64 pRuleMem, int nPriority);
        /// <summary>
        /// Reads six values for one rule in a single call, all returned through ref parameters
        /// rather than a result object.
        /// </summary>
        [OperationContract]void SvcDrawListMemory(UInt64 psrRule, ref UInt64 nDownload, ref UInt64 nUpload
            , ref byte nPriority, ref byte nBlock, ref UInt64 nSendLimit, ref UInt64 nRecvLimit);
        [OperationContract]int SvcGetAdapterChangeStatus();
        [OperationContract]void SvcSetAdapterChangeStatus(int AdapterChangeStatus);
        [OperationContract]bool SvcSetRuleRecvLimit(UInt64 psrRule, UInt64 nLimit);
        [OperationContract]bool SvcSetRuleSendLimit(UInt64 psrRule, UInt64 nLimit);
        [OperationContract]void SvcEnWebRecognized(bool _blEnabled);
        [OperationContract]void SvcEnRxHighPriority(bool _blEnabled);
        [OperationContract]void SvcEnableCrossFire(bool _blEnabled);
        [OperationContract]void SvcGetSpeciNetAdapInfo(int AdpIndex, ref int adapterType, ref System.Text.StringBuilder strIPAddr
            , ref System.Text.StringBuilder strMACAddr, ref long strSpeed, ref System.Text.StringBuilder strLinkState, ref System.Text.StringBuilder strDescription);
        [OperationContract]void SvcGetTrafficUsage(ref UInt32 ppnUP, ref UInt32 ppnDN);
        [OperationContract]void SvcTop5SendRecvProcess(ref System.Text.StringBuilder strMaxProcess, bool IsDownload);
        [OperationContract]byte SvcGetCRPrioprityBindAdapter(int nPriorityIdx);
        [OperationContract]bool SvcGetSpeciAdpType(int AdpIndex, ref byte adapterType);
        [OperationContract]void SvcSetRuleBlocked(UInt64 _psrRule, bool blBlock);
        [OperationContract]bool SvcRuleICONAddr(UInt64 _psrRule, ref System.Text.StringBuilder strICONAddr);
        [OperationContract]bool SvcGetSpeciAdpIsLink(int AdpIndex, ref bool isLink);
        [OperationContract]void SvcSaveRules();
        [OperationContract]void SvcSetCRPriorityBindAdapter(int nPriorityIdx, int nAdapterIdx);
        /// <summary>
        /// Returns UInt32 like InitRuntime, its counterpart by name.
        /// </summary>
        [OperationContract]UInt32 SvcUninRuntimeEnvironment();
    }
}
