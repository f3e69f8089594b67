/*
 * Reads the hardware address of the first network adapter that Windows reports through the IP
 * Helper GetAdaptersInfo call and returns it as an uppercase hex string. The nested structs mirror
 * the native adapter record so the marshaller can copy it out of an unmanaged buffer. GetFirstMAC
 * allocates that buffer, grows it once if the call reports it too small, reads only the record at
 * the start of the buffer, and frees the buffer on both the success and the failure path.
 */
namespace ZenriLio
{
    using System;
    using System.Runtime.InteropServices;

    public static class GetAdapterInfo
    {
        /// <summary>
        /// Native linked-list node for an address and mask pair; Next points to the following node
        /// in unmanaged memory and is never followed here.
        /// </summary>
        public struct IP_ADDR_STRING
        {
            public IntPtr Next;
            public IP_ADDRESS_STRING IpAddress;
            public IP_ADDRESS_STRING IpMask;
            public Int32 Context;
        }

        public struct IP_ADDRESS_STRING
        {
            /// <summary>
            /// ByValTStr with SizeConst 16 marshals an inline array of 16 characters, single-byte
            /// under the default ANSI character set for structs.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public String Address;
        }

        /// <summary>
        /// Field order must match the native record exactly, because the default sequential layout
        /// maps fields by position; moving or removing one shifts every later offset.
        /// </summary>
        public struct IP_ADAPTER_INFO
        {
            public IntPtr Next;
            public Int32 ComboIndex;
            /// <summary>
            /// The extra 4 gives inline arrays of 260 and 132 characters, the sizes of the native
            /// name and description buffers.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ADAPTER_NAME_LENGTH + 4)]
            public String AdapterName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ADAPTER_DESCRIPTION_LENGTH + 4)]
            public String AdapterDescription;
            public UInt32 AddressLength;
            /// <summary>
            /// Holds up to 8 bytes, but only the first AddressLength of them carry the address.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ADAPTER_ADDRESS_LENGTH)]
            public Byte[] Address;
            public Int32 Index;
            public UInt32 Type;
            public UInt32 DhcpEnabled;
            public IntPtr CurrentIpAddress;
            public IP_ADDR_STRING IpAddressList;
            public IP_ADDR_STRING GatewayList;
            public IP_ADDR_STRING DhcpServer;
            public bool HaveWins;
            public IP_ADDR_STRING PrimaryWinsServer;
            public IP_ADDR_STRING SecondaryWinsServer;
            public Int32 LeaseObtained;
            public Int32 LeaseExpires;
        }

        private const int MAX_ADAPTER_DESCRIPTION_LENGTH = 128;
        private const int ERROR_BUFFER_OVERFLOW = 111;
        private const int MAX_ADAPTER_NAME_LENGTH = 256;
        private const int MAX_ADAPTER_ADDRESS_LENGTH = 8;
        private const int MIB_IF_TYPE_OTHER = 1;
        private const int MIB_IF_TYPE_ETHERNET = 6;
        private const int MIB_IF_TYPE_TOKENRING = 9;
        private const int MIB_IF_TYPE_FDDI = 15;
        private const int MIB_IF_TYPE_PPP = 23;
        private const int MIB_IF_TYPE_LOOPBACK = 24;
        private const int MIB_IF_TYPE_SLIP = 28;

        /// <summary>
        /// Fills the caller's buffer and, when it is too small, writes the size it needs back
        /// through pBufOutLen.
        /// </summary>
        [DllImport("iphlpapi.dll", CharSet = CharSet.Ansi)]
        public static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref Int64 pBufOutLen);

        public static string GetFirstMAC()
        {
            // Starts with room for a single record; if the machine has more adapters, the call
            // returns ERROR_BUFFER_OVERFLOW and updates structSize to the needed size.
            Int64 structSize = Marshal.SizeOf(typeof(IP_ADAPTER_INFO));
            IntPtr pArray = Marshal.AllocHGlobal(new IntPtr(structSize));
            int ret = GetAdaptersInfo(pArray, ref structSize);

            if (ret == ERROR_BUFFER_OVERFLOW)
            {
                // Retries once with the reported size; if this call also fails, the code falls
                // through to the exception below.
                pArray = Marshal.ReAllocHGlobal(pArray, new IntPtr(structSize));
                ret = GetAdaptersInfo(pArray, ref structSize);
            }

            if (ret == 0)
            {
                // Copies only the record at the start of the buffer, so only the first adapter in
                // the native list is read.
                IP_ADAPTER_INFO aInfo = (IP_ADAPTER_INFO)Marshal.PtrToStructure(pArray, typeof(IP_ADAPTER_INFO));

                string sTypes = string.Empty;

                switch (aInfo.Type)
                {
                    case MIB_IF_TYPE_ETHERNET:
                        sTypes = "Ethernet";
                        break;
                    case MIB_IF_TYPE_TOKENRING:
                        sTypes = "Token Ring";
                        break;
                    case MIB_IF_TYPE_FDDI:
                        sTypes = "FDDI";
                        break;
                    case MIB_IF_TYPE_PPP:
                        sTypes = "PPP";
                        break;
                    case MIB_IF_TYPE_LOOPBACK:
                        sTypes = "Loopback";
                        break;
                    case MIB_IF_TYPE_SLIP:
                        sTypes = "Slip";
                        break;
                    default:
                        sTypes = "Other/Unknown";
                        break;
                }

                sTypes = string.Empty;

                // Each byte becomes two hex digits, so a 6-byte address 00 1A 2B 3C 4D 5E gives
                // "001A2B3C4D5E".
                for (int i = 0; i < aInfo.AddressLength; i++)
                {
                    sTypes = sTypes + string.Format("{0:X2}", aInfo.Address[i]);
                }

                // The buffer can be freed here because PtrToStructure has already copied the
                // record into managed memory.
                Marshal.FreeHGlobal(pArray);

                return sTypes;
            }
            else
            {
                Marshal.FreeHGlobal(pArray);
                // The native error code is put into the message so the caller can see why the call
                // failed.
                throw new InvalidOperationException("GetAdaptersInfo failed: " + ret);
            }
        }
    }
}
