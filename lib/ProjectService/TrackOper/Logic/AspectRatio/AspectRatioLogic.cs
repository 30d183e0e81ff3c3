using System;
using SelneTro.Models.Model.RatioModel;

namespace SelneTro.ProjectService.TrackOper.Logic.AspectRatio
{
    public class AspectRatioLogic : IDisposable
    {
        public AspectRatioModel CurrentAspectRatio() => throw new NotImplementedException();
        public bool IsRatioEquals(AspectRatioModel ratio) => throw new NotImplementedException();
        public void SetAspectRatio(AspectRatioModel ratio) => throw new NotImplementedException();
        public void Dispose() => throw new NotImplementedException();
    }
}
