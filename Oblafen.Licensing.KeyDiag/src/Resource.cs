namespace Oblafen.Licensing.KeyDiag
{
    using System;
    using System.Reflection;
    using System.Resources;
    using System.Globalization;
    using System.IO;
    using Oblafen.Utilities;

    //Utility class representing all the resource strings associated with this screen
    internal sealed class Resource
    {
        private Resource()
        {
            resourceManager = new System.Resources.ResourceManager(GetType().Namespace + ".KeyDiagResources", Assembly.GetExecutingAssembly());
        }

        //CTOR equals to a read only "field" i.e. a variable that can be assigned only in CTOR
        //We construct it  once for all, there is no need to have a race condition
        private static readonly Resource _resource;

		static Resource()
		{
			_resource = new Resource();
		}

        public static Resource ResManager
        {
            get
            {
                return _resource;
            }
        }
        private ResourceManager resourceManager = null;

        public string this[string key]
        {
            get
            {
                string resource = resourceManager.GetString(key, CultureInfo.CurrentUICulture);
                if (resource == null)
                {
                    throw new KeyDiagException(OblafenExceptionSeverity.Failure, KeyDiagException.ErrorFailedToFindResource, null, key);
                }
                return resource;
            }
        }

        public string this[string key, params object[] par]
        {
            get
            {
                return String.Format(CultureInfo.CurrentCulture, resourceManager.GetString(key, CultureInfo.CurrentUICulture), par);
            }
        }

        public Stream GetStream(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
        }
    }
}
