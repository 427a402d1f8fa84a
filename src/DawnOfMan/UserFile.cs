using System;

using MeldeMex;

namespace DawnOfMan {

    /// <summary>
    /// A state object kept in one file of the user's folders through the platform's file helper;
    /// a missing file gives the state's defaults.
    /// </summary>
    public static class UserFile {

        public static void load<T>(string folder, string fileName, Action<T> onLoaded) where T : new() {
            GameApi.Instance.getFileHelper().load(folder, fileName, (result, data) => {
                T state = new T();
                if (result == FileOpResult.Success) {
                    Deserializer.deserializeData(data, fileName, state);
                }
                onLoaded(state);
            });
        }

        public static void save(string folder, string fileName, object state) {
            Serializer serializer = new Serializer();
            serializer.serialize(state);
            serializer.close();
            GameApi.Instance.getFileHelper().save(folder, fileName, serializer.getData(), null);
        }
    }
}
