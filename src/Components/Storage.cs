/*
 * Holds startup values, calls the web service and persists settings. CommonEnvironment keeps the
 * device id and screen size set once at startup. DataFetcher sends Flurl requests to
 * ServiceURL/API/<name>, adding domain, user id and device id as query parameters, and rethrows
 * any failure as ServerResponseErrorException. Storage reads and writes typed values through
 * CrossSettings under keys of the form group_property, StorageGroup fixes the group part, and
 * PersistentBindableObject uses a group to load its own public properties when built and save each
 * one when it changes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Flurl;
using Flurl.Http;
using BririTro.Models;
using Plugin.DeviceInfo;
using Plugin.Settings;
using Xamarin.Forms;

namespace BririTro.Components
{

    public static class CommonEnvironment
    {
        /// <summary>
        /// Set by Setup and run by Bootstrap; until Setup is called it is null and Bootstrap does
        /// nothing.
        /// </summary>
        private static Action _initializeAction;

        /// <summary>
        /// Null until Setup runs; Authenticate sends it as it stands.
        /// </summary>
        public static string DeviceIdentifier { get; private set; }

        public static Size ScreenSize { get; private set; }

        /// <summary>
        /// Returns the app version string reported by the device plugin.
        /// </summary>
        public static string ApplicationName => CrossDevice.App.Version;

        /// <summary>
        /// Must run before Authenticate, which reads DeviceIdentifier from here.
        /// </summary>
        public static void Setup(Size screenSize, Action initialization)
        {
            DeviceIdentifier = CrossDevice.Hardware.DeviceId;
            ScreenSize = screenSize;
            _initializeAction = initialization;
        }

        public static void Bootstrap()
        {
            _initializeAction?.Invoke();
        }

    }
}

namespace BririTro.Components
{
	/// <summary>
	/// A per-user client: the constructor's values are fixed for its lifetime and sent with each
	/// instance request.
	/// </summary>
	public class DataFetcher
	{
        #region properties

        public string AppVersion { get; private set; }
		public string DeviceIdentifier { get; private set; }
		public string ServiceURL { get; private set; }
        public string WAYDomain { get; private set; }
        public long UserId { get; private set; }
		#endregion
		public DataFetcher(string appVersion, string deviceIdentifier, string serviceURL, string wayDomain, long userId)
		{
            AppVersion = appVersion;
			DeviceIdentifier = deviceIdentifier;
			// A null URL falls back to App.AUTHENTICATION_URL, the same default Authenticate and
			// GetLocalizableObjectHistory apply to their own URL argument.
			ServiceURL = serviceURL ?? App.AUTHENTICATION_URL;
            WAYDomain = wayDomain;
            UserId = userId;
		}

        public async Task<ServerResponse<List<LocalizableObject>>> GetLocalizableObjects()
        {
            try
            {
                // Builds base/API/GetLocalizableObjects?WAYDomain=..&UserId=..&DeviceIdentifier=..
                // and deserializes the JSON body; Flurl by default throws on non-success status
                // codes, so those also reach the catch.
                return await ServiceURL
                    .AppendPathSegment("API")
                    .AppendPathSegment("GetLocalizableObjects")
                    .SetQueryParams(new { WAYDomain, UserId, DeviceIdentifier })
                    .GetAsync()
                    .ReceiveJson<ServerResponse<List<LocalizableObject>>>()
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Wraps any failure, transport or deserialization, in a
                // ServerResponseErrorException carrying the method name, the original message and
                // the original exception as inner exception.
                throw HandleCommunicationException(ex, "GetLocalizableObjects");
            }
        }

        public async Task<ServerResponse<List<Warning>>> GetWarnings()
        {
            try
            {
                // Same request shape as GetLocalizableObjects, only the path segment and the
                // result type differ.
                return await ServiceURL
                    .AppendPathSegment("API")
                    .AppendPathSegment("GetWarnings")
                    .SetQueryParams(new { WAYDomain, UserId, DeviceIdentifier })
                    .GetAsync()
                    .ReceiveJson<ServerResponse<List<Warning>>>()
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw HandleCommunicationException(ex, "GetWarnings");
            }
        }

        /// <summary>
        /// Static because no user id exists before sign-in: only the domain and CommonEnvironment's
        /// device id go in the query, while user name and password go in a URL-encoded POST body.
        /// </summary>
        public static async Task<ServerResponse<AuthenticationToken>> Authenticate(string serviceURL, string userName, string password, string wayDomain)
        {
            try
            {
                return await (serviceURL ?? App.AUTHENTICATION_URL)
                    .AppendPathSegment("API")
                    .AppendPathSegment("Authenticate")
                    .SetQueryParams(new { WAYDomain = wayDomain, CommonEnvironment.DeviceIdentifier })
                    .PostUrlEncodedAsync(new { userName, password })
                    .ReceiveJson<ServerResponse<AuthenticationToken>>()
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw HandleCommunicationException(ex, "Authenticate");
            }
        }

        /// <summary>
        /// Uses the URL argument instead of ServiceURL, with the same null fallback; the object id
        /// and date range go in a form-encoded POST body, the identity values in the query.
        /// </summary>
        public async Task<ServerResponse<LocalizableObjectHistory>> GetLocalizableObjectHistory(string serviceURL, long idObject, DateTime fromDate, DateTime toDate)
        {
            try
            {
                return await (serviceURL ?? App.AUTHENTICATION_URL)
                    .AppendPathSegment("API")
                    .AppendPathSegment("GetLocalizableObjectHistory")
                    .SetQueryParams(new { WAYDomain, UserId, DeviceIdentifier })
                    .PostUrlEncodedAsync(new { idObject, fromDate, toDate })
                    .ReceiveJson<ServerResponse<LocalizableObjectHistory>>()
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw HandleCommunicationException(ex, "GetLocalizableObjectHistory");
            }
        }

        /// <summary>
        /// Returns Content when Success is set; otherwise throws with the compiler-supplied caller
        /// name and the server's Reason, e.g. "GetWarnings error: &lt;reason&gt;".
        /// </summary>
        private T ParseResponse<T>(ServerResponse<T> serverResponse, [CallerMemberName] string caller = "")
        {
            if (serverResponse.Success)
            {
                return serverResponse.Content;
            }
            throw new ServerResponseErrorException(string.Format("{0} error: {1}", caller, serverResponse.Reason), serverResponse.Reason);
        }

        private static ServerResponseErrorException HandleCommunicationException(Exception ex, [CallerMemberName] string caller = "")
        {
            // Builds the message as "<caller> Unexpected Internal Error: <message>", e.g.
            // "Authenticate Unexpected Internal Error: <message>", and keeps the raw message
            // separately.
            return new ServerResponseErrorException(string.Format("{0} Unexpected Internal Error: {1}", caller, ex.Message), ex.Message, ex);
        }
	}
}

namespace BririTro.Components
{
    /// <summary>
    /// Subclasses pass a group key to have their own public properties loaded and saved
    /// automatically.
    /// </summary>
    public abstract class PersistentBindableObject : BindableObject
    {
        protected PersistentBindableObject(string key = null)
        {
            // With no key, nothing is loaded and no change handler is attached.
            if (key == null)
                return;

            // Load the class's own properties, not those it inherits from BindableObject.
            var properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // Each property's type must be one Storage supports, otherwise Storage throws while
            // the object is being constructed.
            foreach (var property in properties)
            {
                // Each property is read by its own name within the group, so key "Settings" and
                // property "Zoom" map to "Settings_Zoom", with its own type and its current value
                // as the default.
                property.SetValue(this, Storage.GetGroup(key).Get(property.Name, (dynamic)property.GetValue(this)));
            }

            // Listen to property changed.
            PropertyChanged += (sender, e) =>
            {
                // Looks the changed property up by name on the runtime type and writes its current
                // value to the same group, so the next object built with this key reads it back.
                var property = GetType().GetProperty(e.PropertyName);
                Storage.GetGroup(key).Put(e.PropertyName, property.GetValue(this));
            };

        }
    }

}

namespace BririTro.Components
{
    /// <summary>
    /// A typed layer over CrossSettings; the group and property names are joined with an
    /// underscore, e.g. group "Map" and property "Center" use key "Map_Center".
    /// </summary>
    public static class Storage
    {
        public static bool Put<T>(string groupKey, string propertyName, T value)
        {
            string key = string.Format("{0}_{1}", groupKey, propertyName);

            // Dispatches on the runtime type. Null matches no type pattern and is stored as a null
            // string, the only supported type that can be null.
            switch (value)
            {
                case null:
                    return CrossSettings.Current.AddOrUpdateValue(key, (string)null);

                // Each case matches one exact runtime type, so a boxed int is stored as int, never
                // widened to long or double.
                case bool v:
                    return CrossSettings.Current.AddOrUpdateValue(key, v);

                case double v:
                    return CrossSettings.Current.AddOrUpdateValue(key, v);

                case Guid v:
                    return CrossSettings.Current.AddOrUpdateValue(key, v);

                case DateTime v:
                    return CrossSettings.Current.AddOrUpdateValue(key, v);

                case int v:
                    return CrossSettings.Current.AddOrUpdateValue(key, v);

                case string v:
                    return CrossSettings.Current.AddOrUpdateValue(key, v);

                case long v:
                    return CrossSettings.Current.AddOrUpdateValue(key, v);

                case decimal v:
                    return CrossSettings.Current.AddOrUpdateValue(key, v);
                // Types outside the listed ones, such as float or short, throw.
                default:
                    // Not supported
                    throw new Exception($"Type {value.GetType().ToString()} not allowed in Storage");
            }
        }

        /// <summary>
        /// Chooses the settings call from the compile-time T rather than from a value, and returns
        /// the result boxed; StorageGroup.Get casts it back to T. The cast through object is what
        /// lets a generic T convert to each concrete type.
        /// </summary>
        public static object Get<T>(string groupKey, string propertyName, T defaultValue = default(T))
        {
            string key = string.Format("{0}_{1}", groupKey, propertyName);

            var modelType = typeof(T);

            if (modelType == typeof(bool))
            {
                // The settings plugin returns the default when the key has never been written.
                return CrossSettings.Current.GetValueOrDefault(key, (bool)(object)defaultValue);
            }
            else if (modelType == typeof(double))
            {
                return CrossSettings.Current.GetValueOrDefault(key, (double)(object)defaultValue);
            }
            else if (modelType == typeof(Guid))
            {
                return CrossSettings.Current.GetValueOrDefault(key, (Guid)(object)defaultValue);
            }
            else if (modelType == typeof(DateTime))
            {
                return CrossSettings.Current.GetValueOrDefault(key, (DateTime)(object)defaultValue);
            }
            else if (modelType == typeof(int))
            {
                return CrossSettings.Current.GetValueOrDefault(key, (int)(object)defaultValue);
            }
            else if (modelType == typeof(string))
            {
                return CrossSettings.Current.GetValueOrDefault(key, (string)(object)defaultValue);
            }
            else if (modelType == typeof(long))
            {
                return CrossSettings.Current.GetValueOrDefault(key, (long)(object)defaultValue);
            }
            else if (modelType == typeof(decimal))
            {
                return CrossSettings.Current.GetValueOrDefault(key, (decimal)(object)defaultValue);
            }
            else
            {
                // Not supported
                throw new Exception($"Type {typeof(T).ToString()} not allowed in Storage");
            }
        }

        /// <summary>
        /// Each call returns a new object that holds only the key, so two groups with the same key
        /// reach the same stored values.
        /// </summary>
        public static StorageGroup GetGroup(string groupKey) => new StorageGroup(groupKey);

    }

    /// <summary>
    /// A Key based helper to simpliy storage operations.
    /// E.g. Storage.GetGroup("MySettings").Put("Property01", "").
    /// </summary>
    public class StorageGroup
    {
        public string GroupKey { get; private set; }

        /// <summary>
        /// Internal, so code outside this assembly gets groups only through Storage.GetGroup.
        /// </summary>
        internal StorageGroup(string groupKey)
        {
            GroupKey = groupKey;
        }

        public void Put<T>(string propertyName, T value)
        {
            Storage.Put(GroupKey, propertyName, value);
        }

        public T Get<T>(string propertyName, T defaultValue = default(T))
        {
            // T is inferred from defaultValue, so the type read is the default's declared type;
            // e.g. Get("Zoom", 1.5) reads a double.
            return (T)Storage.Get(GroupKey, propertyName, defaultValue);
        }

    }
}
