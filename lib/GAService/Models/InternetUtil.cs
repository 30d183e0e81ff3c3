/*
 * Reports whether the network is reachable by opening a TCP connection to the host:port from the
 * ConnectCheck app setting, waiting at most three seconds.
 */
using System;
using System.Configuration;
using System.Net.Sockets;

namespace SelneTro.GAService.Models
{
    public static class InternetUtil
    {
        /// <summary>Whether the address of the setting ConnectCheck (host:port) takes a connection within 3 seconds.</summary>
        public static bool IsConnectInternet()
        {
            // A missing setting splits into one empty part, so the length check fails and false
            // comes back without any connection attempt.
            string[] address = (ConfigurationManager.AppSettings["ConnectCheck"] ?? string.Empty).Split(':');
            try
            {
                using (var client = new TcpClient())
                    return address.Length == 2 && client.ConnectAsync(address[0], int.Parse(address[1])).Wait(3000);
            }
            catch (Exception e) when (e is AggregateException || e is SocketException || e is FormatException)
            {
                return false;
            }
        }
    }
}
