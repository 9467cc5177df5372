using System;
using Microsoft.Win32;

namespace MPO_Editor.Utils.Registry
{
    /// <summary>
    /// Класс, отвечающий за работу с реестром
    /// </summary>
    public static class RegistryManager
    {
        //// UID ////
        private const string REGISTRY_APP_VERSION_KEY = "CURRENT_APP_VERSION_TRIAL";
        private const string REGISTRY_APP_VERSION_CFG_KEY = "TMP_APP_VERSION_CFG_TRIAL";
        private const string REGISTRY_APP_CONFIG_KEY = "CORE_APP_CONFIG_TRIAL";
        private const string REGISTRY_APP_CONTENT_KEY = "CORE_APP_CONTENT";
        private const string REGISTRY_APP_USER_CFG_KEY = "TMP_USER_CONFIG";
        private const string REGISTRY_APP_DLL_SYS_CFG_KEY = "CORE_DLL_SYSTEM_CONFIG";
        private const string REGISTRY_APP_DLL_CFG_KEY = "CORE_DLL_IMPORT";
        /// <summary>
        /// All records live in this subkey of HKEY_CURRENT_USER, so every stored value is per user.
        /// </summary>
        private const string REGISTRY_REGISTRY_PREFIX = "3D Photo Suite ";
        /// <summary>
        /// LoadCurrentVersion returns this when no version record can be read.
        /// </summary>
        private const string REGISTRY_APP_DEFAULT_VERSION = "1.0.1";

        /// <summary>
        /// Метод, предназначенный для сохранения данных в реестре
        /// </summary>
        private static void SaveToRegistry(string uid, string data)
        {
            // CreateSubKey opens the subkey, or creates it on first save, with write access.
            var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(REGISTRY_REGISTRY_PREFIX);
            if (key != null)
            {
                try
                {
                    // A failed write is dropped silently, so callers never learn whether the value
                    // was stored.
                    key.SetValue(uid, data);
                }
                catch (Exception) { }
                finally
                {
                    // Closing in finally releases the handle whether or not the write succeeded.
                    key.Close();
                }
            }
        }

        /// <summary>
        /// Метод, выполняющий чтение данных из реестра
        /// </summary>
        private static string? ReadFromRegistry(string uid)
        {
            var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(REGISTRY_REGISTRY_PREFIX);
            if (key != null)
            {
                try
                {
                    // A missing value makes GetValue return null, so ToString throws and the catch
                    // below returns null instead.
                    var receivedData = key.GetValue(uid).ToString();
                    key.Close();

                    return receivedData;
                }
                catch (Exception)
                {
                    key.Close();
                }
            }

            // Null means there is no subkey or no value; the Load methods replace it with their
            // own defaults.
            return null;
        }

        private static void DeleteFromRegistry(string uid)
        {
            // The write-enabled open is needed for DeleteValue, which fails on a read-only key.
            var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(REGISTRY_REGISTRY_PREFIX, RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (key != null)
            {
                try
                {
                    // Deleting a value that does not exist throws and is swallowed, so clearing
                    // twice is harmless.
                    key.DeleteValue(uid);
                    key.Close();
                }
                catch (Exception)
                {
                    key.Close();
                }
            }
        }

        /// <summary>
        /// Метод, выполняющий полную очистку всех данных приложения из реестра
        /// </summary>
        public static void ClearAllStoredRegistryRecords()
        {
            // Each name is deleted separately, so one missing record does not stop the rest.
            DeleteFromRegistry(REGISTRY_APP_VERSION_KEY);
            DeleteFromRegistry(REGISTRY_APP_CONFIG_KEY);
            DeleteFromRegistry(REGISTRY_APP_CONTENT_KEY);
            DeleteFromRegistry(REGISTRY_APP_USER_CFG_KEY);
            DeleteFromRegistry(REGISTRY_APP_DLL_SYS_CFG_KEY);
            DeleteFromRegistry(REGISTRY_APP_DLL_CFG_KEY);
        }

        /// <summary>
        /// Метод, предназначенный для сохранения текущей версии программы
        /// </summary>
        /// <param name="version">Применяемая версия</param>
        public static void SaveCurrentVersion(string version)
            => SaveToRegistry(REGISTRY_APP_VERSION_KEY, version);

        /// <summary>
        /// Метод, предназначенный для загрузки сохраненной версии программы
        /// </summary>        
        public static string LoadCurrentVersion()
            => ReadFromRegistry(REGISTRY_APP_VERSION_KEY) ?? REGISTRY_APP_DEFAULT_VERSION;

        /// <summary>
        /// Метод, предназначенный для сохранения данных, введенных пользователем
        /// </summary>
        public static void SaveUserContent(string contentLog)
            => SaveToRegistry(REGISTRY_APP_CONTENT_KEY, contentLog);

        /// <summary>
        /// Метод, предназначенный для загрузки данных, введенных пользователем ранее
        /// </summary>            
        public static string LoadUserContent()
            => ReadFromRegistry(REGISTRY_APP_CONTENT_KEY) ?? "";

        /// <summary>
        /// Метод, отвечающий за сохранение локально-применимых настроек в реестре
        /// </summary>
        /// <param name="settingsLog">Локальные настройки</param>
        public static void SaveTemporarySettings(string settingsLog)
            => SaveToRegistry(REGISTRY_APP_USER_CFG_KEY, settingsLog);

        /// <summary>
        /// Метод, отвечающий за чтение локально-применимых настроек в реестре
        /// </summary>
        public static string LoadTemporarySettings()
            => ReadFromRegistry(REGISTRY_APP_USER_CFG_KEY) ?? "";

        /// <summary>
        /// Метод, отвечающий за сохранения настроенных данных в реестр
        /// </summary>
        /// <param name="settings">Конфигурация</param>        
        public static void SaveAppSettings(string settings)
        {
            // The value is stored as Base64 of UTF-16 bytes, e.g. "ab" gives the bytes 61 00 62 00
            // and is stored as "YQBiAA==".
            var base64 = Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(settings));
            SaveToRegistry(REGISTRY_APP_CONFIG_KEY, base64);
        }

        /// <summary>
        /// Метод, отвечающий за чтение сохраненных настроек
        /// </summary>
        public static string LoadAppSettings()
        {
            // Получаем данные из реестра //
            var data = ReadFromRegistry(REGISTRY_APP_CONFIG_KEY);

            // With no stored settings this returns null, not an empty string as the other Load
            // methods do.
            if (data == null)
            {
                return null;
            }

            // Декодируем данные //
            byte[] b64 = Convert.FromBase64String(data);

            // Decoding must use the same UTF-16 encoding as SaveAppSettings, or the text comes
            // back garbled.
            return System.Text.Encoding.Unicode.GetString(b64);
        }

        /// <summary>
        /// Метод, отвечающий за очистку настроек в реестре
        /// </summary>
        public static void ClearAppSettings()
            => DeleteFromRegistry(REGISTRY_APP_CONFIG_KEY);

        /// <summary>
        /// Reads the trial record (';'-separated, field 1 is the expiry); null when none is stored.
        /// ClearAllStoredRegistryRecords leaves this record in place.
        /// </summary>
        public static string ReadHandlerResult()
            => ReadFromRegistry(REGISTRY_APP_VERSION_CFG_KEY);

        /// <summary>
        /// Writes the trial record.
        /// </summary>
        public static void NotifyMessage(string message)
            => SaveToRegistry(REGISTRY_APP_VERSION_CFG_KEY, message);

        /// <summary>
        /// Метод, записывающий служебные записи в реестр
        /// </summary>
        public static void PerformObfuscations()
        {
            // Writes two Base64 records, one with the current time and one with the OS version;
            // ClearAllStoredRegistryRecords removes both.
            ObfuscateStorage_1();
            ObfuscateStorage_2();
        }

        /// <summary>
        /// Метод, сохраняющий в реестре служебную запись с текущей датой
        /// </summary>
        private static void ObfuscateStorage_1()
        {
            // The time is formatted with the current culture, so the stored text differs between
            // locales.
            string serializedRecord = $"Обфусцированная запись регистра: {DateTime.Now}";
            string base64 = Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(serializedRecord));

            SaveToRegistry(REGISTRY_APP_DLL_SYS_CFG_KEY, base64);
        }

        /// <summary>
        /// Метод, сохраняющий в реестре служебную запись с версией системы
        /// </summary>
        private static void ObfuscateStorage_2()
        {
            string serializedRecord = $"Системное сообщение: {Environment.OSVersion}";
            string base64 = Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(serializedRecord));

            SaveToRegistry(REGISTRY_APP_DLL_CFG_KEY, base64);
        }
    }
}
