using System;

namespace SelneTro.Bridge.Models.ProfessionalEntity.SystemTempConfig
{
    public class SystemTempConfig
    {
        public static SystemTempConfig Instance { get; } = new SystemTempConfig();

        public bool GetSliceRelational() => throw new NotImplementedException();

        public void SetSliceRelational(bool value) => throw new NotImplementedException();
    }
}
