/*
 * Sends each request to a handler that a subclass registers by name in a per-instance dictionary.
 * The base constructor fills that dictionary by calling the subclass's InitApi.
 */
using System;
using System.Collections.Generic;

namespace SelneTro.Bridge.MergeFlow
{
    internal abstract class BaseMergeController
    {
        protected Dictionary<string, Func<RequestEntity, ResponseEntity>> _dicApi;

        public abstract void InitApi();

        public BaseMergeController()
        {
            _dicApi = new Dictionary<string, Func<RequestEntity, ResponseEntity>>();
            // This virtual call runs before the subclass constructor body, so any subclass fields
            // assigned there are still unset inside InitApi.
            InitApi();
        }

        public ResponseEntity CallApi(RequestEntity requestEntity)
        {
            var res = new ResponseEntity { Code = 404 };
            Func<RequestEntity, ResponseEntity> fun = null;

            // A path such as "Edit.GetImageByPosition" splits into two parts and looks up
            // "GetImageByPosition". A path with no dot or with two dots returns Code 404.
            var path = requestEntity.Path.Split('.');
            if (path.Length != 2)
            {
                return res;
            }

            //  MergeController/Controller.method
            if (!_dicApi.TryGetValue(path[1], out fun))
            {
                return res;
            }

            return fun.Invoke(requestEntity);
        }

        protected BaseMergeController GetController(string name)
        {
            return Entry.Instance.GetController(name);
        }
    }
}
