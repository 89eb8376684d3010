/*
 * Desktop connectivity source built on System.Net.NetworkInformation. The constructor subscribes
 * to the static NetworkChange events and takes an initial snapshot. An address change rebuilds the
 * profile list and network access, while an availability change refreshes access and raises
 * ConnectivityChanged with the current profiles. Dispose removes both static subscriptions, which
 * would otherwise keep the instance reachable through the static events.
 */
using Microsoft.Maui.Networking;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace LannoDor.PlatformIntegrations.Connectivity
{
    public class ConnectivityImplementation : BaseConnectivity
    {
        /// <summary>
        /// Volatile so a reader on another thread sees the newest list reference after
        /// ResetConnections replaces it; the list itself is not changed after it is assigned here.
        /// </summary>
        private volatile IList<ConnectionProfile> _connectionProfiles = new List<ConnectionProfile>();

        public ConnectivityImplementation()
        {
            NetworkChange.NetworkAddressChanged += NetworkChangeOnNetworkAddressChanged;
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
            // Fills NetworkAccess and ConnectionProfiles at construction so they hold real values
            // before any network event fires.
            ResetConnections();
        }

        private void UpdateNetWorkAccess()
        {
            // The mapping is binary: any available network counts as Internet, otherwise None, and
            // the intermediate NetworkAccess levels are never produced here.
            NetworkAccess = NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None;
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            UpdateNetWorkAccess();
            // Carries the profile list from the last address change, because this handler does not
            // rebuild it.
            OnConnectivityChanged(new(NetworkAccess, ConnectionProfiles));
        }

        private void NetworkChangeOnNetworkAddressChanged(object sender, EventArgs eventArgs)
        {
            // Refreshes profiles and access without raising ConnectivityChanged.
            ResetConnections();
        }


        private void ResetConnections()
        {
            // Built aside and swapped in whole; ConnectionProfiles exposes the current list.
            var profiles = new List<ConnectionProfile>();

            foreach (var networkInterface in Adapters)
            {
                profiles.Add(ToConnectionTypes(networkInterface));
            }

            _connectionProfiles = profiles;

            UpdateNetWorkAccess();
        }

        /// <summary>
        /// Maps a .NET interface type to a MAUI profile. Wired and modem types become Ethernet,
        /// 802.11 becomes WiFi, and WiMAN and mobile broadband become Cellular; everything else is
        /// Unknown. For example, a GigabitEthernet adapter yields Ethernet and a Tunnel adapter
        /// yields Unknown.
        /// </summary>
        private ConnectionProfile ToConnectionTypes(NetworkInterface networkInterface)
        {
            switch (networkInterface.NetworkInterfaceType)
            {
                case NetworkInterfaceType.Unknown:
                case NetworkInterfaceType.Fddi:
                case NetworkInterfaceType.BasicIsdn:
                case NetworkInterfaceType.PrimaryIsdn:
                case NetworkInterfaceType.Ppp:
                case NetworkInterfaceType.Loopback:
                case NetworkInterfaceType.Slip:
                case NetworkInterfaceType.Atm:
                case NetworkInterfaceType.Isdn:
                case NetworkInterfaceType.AsymmetricDsl:
                case NetworkInterfaceType.RateAdaptDsl:
                case NetworkInterfaceType.SymmetricDsl:
                case NetworkInterfaceType.VeryHighSpeedDsl:
                case NetworkInterfaceType.MultiRateSymmetricDsl:
                case NetworkInterfaceType.HighPerformanceSerialBus:
                case NetworkInterfaceType.Tunnel:
                    return ConnectionProfile.Unknown;
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.TokenRing:
                case NetworkInterfaceType.Ethernet3Megabit:
                case NetworkInterfaceType.GenericModem:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.FastEthernetFx:
                case NetworkInterfaceType.GigabitEthernet:
                case NetworkInterfaceType.IPOverAtm:
                    return ConnectionProfile.Ethernet;
                case NetworkInterfaceType.Wireless80211:
                    return ConnectionProfile.WiFi;
                case NetworkInterfaceType.Wman:
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2:
                    return ConnectionProfile.Cellular;
                default:
                    return ConnectionProfile.Unknown;
            }
        }

        public override IEnumerable<ConnectionProfile> ConnectionProfiles => _connectionProfiles;

        /// <summary>
        /// Loopback adapters are excluded, so one profile is produced per remaining adapter;
        /// ToArray enumerates the interfaces once per read.
        /// </summary>
        private IEnumerable<NetworkInterface> Adapters
        {
            get { return NetworkInterface.GetAllNetworkInterfaces().Where(ni => ni.NetworkInterfaceType != NetworkInterfaceType.Loopback).ToArray(); }
        }

        /// <summary>
        /// Detaches from the static NetworkChange events only on explicit disposal; the finalizer
        /// path leaves them alone.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                NetworkChange.NetworkAddressChanged -= NetworkChangeOnNetworkAddressChanged;
                NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
            }
        }
    }
}
