using System;

namespace SelneTro.GAService.Models
{
    public static class InternetUtil
    {
        public static bool IsConnectInternet() => throw new NotImplementedException();
    }
}
