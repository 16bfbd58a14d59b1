namespace EVVIVO.ObleTro.Common.Storage
{
    /// <summary>
    /// Интерфейс сервиса базовых функций хранения настроек программы
    /// </summary>
    public interface ISettingsStorage
    {
        /// <summary>
        /// Key and path are optional and default to null.
        /// </summary>
        void SaveData(object value, string key = null, string path = null);
        object LoadData(string key = null, string path = null);
    }
}
