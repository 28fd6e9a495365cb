using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Serialization;
using Sollavo.Util.Export;
using System.Xml;

namespace Sollavo.Util.Serialization {
    /// <summary>
    /// Utility class for writing serializable objects to a file.
    /// </summary>
    /// <typeparam name="T">The type of serializable object.</typeparam>
    public static class ObjectXmlSerializationHelper<T> where T : class {
        #region Public
        #region Load

        /// <summary>
        /// Loads an object of type T from the specified file
        /// </summary>
        /// <param name="path">The file specifying the object.</param>
        /// <returns>An object, or null.</returns>
        public static T load(string path) {
            return loadFromDocumentFormat(null, path, null);
        }

        /// <summary>
        /// Loads an object of type T from the specified string containing XML.
        /// </summary>        
        public static T loadFromString(string xml) {
            return ObjectXmlSerializationHelper<T>.loadFromString(xml, false);
        }


        /// <summary>
        /// Loads an object of type T from the specified string containing XML
        /// </summary>        
        public static T loadFromString(string xml, bool isBase64Encoded) {
            if (isBase64Encoded) {
                xml = FromBase64(xml);
            }
            return loadFromXmlString(null, xml);
        }

        /// <summary>
        /// Loads an object of type T from the specified file.
        /// </summary>
        /// <param name="path">The file specifying the object</param>
        /// <param name="serializedFormat">If this value is Binary, the object is loaded from a binary file.  Otherwise,
        /// the object is loaded as serialized XML.</param>
        /// <returns>An object or null.</returns>
        public static T load(string path, SerializedFormat serializedFormat) {
            T obj = null;
            switch (serializedFormat) {
                case SerializedFormat.Binary:
                    obj = loadFromBinaryFormat(path, null);
                    break;

                case SerializedFormat.Document:
                default:
                    obj = loadFromDocumentFormat(null, path, null);
                    break;
            }
            return obj;
        }

        /// <summary>
        /// Loads an object of type T from the specified file.
        /// </summary>
        /// <param name="path">The file specifying the object</param>
        /// <param name="extraTypes">If the object includes data members with type Object, 
        /// the type of the object obtained will be one of these "extra types".</param>
        /// <returns></returns>
        public static T load(string path, Type[] extraTypes) {
            return loadFromDocumentFormat(extraTypes, path, null);
        }

        /// <summary>
        /// Loads an object of type T from the specified file within an IsolatedStorage directory.
        /// </summary>
        /// <param name="isolatedStorageDirectory">The IsolatedStorage directory.</param>
        /// <param name="fileName">The file in the directory.</param>
        /// <returns></returns>
        public static T load(string fileName, IsolatedStorageFile isolatedStorageDirectory) {
            return loadFromDocumentFormat(null, fileName, isolatedStorageDirectory);
        }

        /// <summary>
        /// Loads an object of type T from the specified file within an IsolatedStorage directory.
        /// </summary>
        /// <param name="fileName">The file specifying the object</param>
        /// <param name="isolatedStorageDirectory">The IsolatedStorage directory containing this file.</param>
        /// <param name="serializedFormat">If this value is Binary, the object is loaded from a binary file.  Otherwise,
        /// the object is loaded as serialized XML.</param>
        /// <returns></returns>
        public static T load(string fileName, IsolatedStorageFile isolatedStorageDirectory, SerializedFormat serializedFormat) {
            T obj = null;
            switch (serializedFormat) {
                case SerializedFormat.Binary:
                    obj = loadFromBinaryFormat(fileName, isolatedStorageDirectory);
                    break;

                case SerializedFormat.Document:
                default:
                    obj = loadFromDocumentFormat(null, fileName, isolatedStorageDirectory);
                    break;
            }
            return obj;
        }

        /// <summary>
        /// Loads an object of type T from the specified file within an IsolatedStorage directory.
        /// </summary>
        /// <param name="fileName">The file specifying the object</param>
        /// <param name="isolatedStorageDirectory">The IsolatedStorage directory containing this file.</param>
        /// <param name="extraTypes">If the object includes data members with type Object, 
        /// the type of the object obtained will be one of these "extra types".</param>
        /// <returns></returns>
        public static T load(string fileName, IsolatedStorageFile isolatedStorageDirectory, Type[] extraTypes) {
            return loadFromDocumentFormat(extraTypes, fileName, isolatedStorageDirectory);
        }
        #endregion

        #region Save

        public static string saveToString(T serializableObject)
        {
            return saveToString(serializableObject, false);
        }

        public static string saveToString(T serializableObject, bool base64Encode)
        {
            string result = saveToXmlString(null, serializableObject, null);
            if (base64Encode)
            {
                result = ToBase64(result);
            }
            return result;
        }

        public static string saveToString(T serializableObject, XmlWriterSettings settings, XmlSerializerNamespaces namespaces = null)
        {
            return saveToXmlString(null, serializableObject, settings, namespaces);
        }

        public static StringExporter saveToExporter(T serializableObject, XmlWriterSettings settings) {
            return saveToXmlExporter(null, serializableObject, settings);
        }


        /// <summary>
        /// Saves the object to the specified file.
        /// </summary>
        /// <param name="serializableObject">The object.</param>
        /// <param name="path">The file.</param>
        public static void save(T serializableObject, string path) {
            saveToDocumentFormat(serializableObject, null, path, null);
        }

        /// <summary>
        /// Saves the object to the specified file.
        /// </summary>
        /// <param name="serializableObject">The object.</param>
        /// <param name="path">The file specifying the object</param>
        /// <param name="serializedFormat">If this value is Binary, the object is saved in a binary file.  Otherwise,
        /// the object is saved as serialized XML.</param>
        public static void save(T serializableObject, string path, SerializedFormat serializedFormat) {
            switch (serializedFormat) {
                case SerializedFormat.Binary:
                    saveToBinaryFormat(serializableObject, path, null);
                    break;

                case SerializedFormat.Document:
                default:
                    saveToDocumentFormat(serializableObject, null, path, null);
                    break;
            }
        }

        /// <summary>
        /// Saves the object to the specified file.
        /// </summary>
        /// <param name="serializableObject">The object.</param>
        /// <param name="path">The file specifying the object</param>
        /// <param name="extraTypes">If the object includes data members with type Object, 
        /// the type of the object saveed will be one of these "extra types".</param>
        public static void save(T serializableObject, string path, Type[] extraTypes) {
            saveToDocumentFormat(serializableObject, extraTypes, path, null);
        }

        /// <summary>
        /// Saves the object to the specified file within the specified IsolatedStorage directory.
        /// </summary>
        /// <param name="serializableObject">The object.</param>
        /// <param name="path">The file specifying the object</param>
        /// <param name="isolatedStorageDirectory">If the file should be saveed to an IsolatedStorage directory, the directory;
        /// otherwise, null.</param>
        public static void save(T serializableObject, string fileName, IsolatedStorageFile isolatedStorageDirectory) {
            saveToDocumentFormat(serializableObject, null, fileName, isolatedStorageDirectory);
        }

        /// <summary>
        /// Saves the object to the specified file within the specified IsolatedStorage directory.
        /// </summary>
        /// <param name="serializableObject">The object.</param>
        /// <param name="path">The file specifying the object</param>
        /// <param name="isolatedStorageDirectory">If the file should be saveed to an IsolatedStorage directory, the directory;
        /// otherwise, null.</param>
        /// <param name="serializedFormat">If this value is Binary, the object is saveed from a binary file.  Otherwise,
        /// the object is saveed as serialized XML.</param>
        public static void save(T serializableObject, string fileName, IsolatedStorageFile isolatedStorageDirectory, SerializedFormat serializedFormat) {
            switch (serializedFormat) {
                case SerializedFormat.Binary:
                    saveToBinaryFormat(serializableObject, fileName, isolatedStorageDirectory);
                    break;

                case SerializedFormat.Document:
                default:
                    saveToDocumentFormat(serializableObject, null, fileName, isolatedStorageDirectory);
                    break;
            }
        }

        /// <summary>
        /// Saves the object to the specified file within the specified IsolatedStorage directory.
        /// </summary>
        /// <param name="serializableObject">The object.</param>
        /// <param name="path">The file specifying the object</param>
        /// <param name="isolatedStorageDirectory">If the file should be saveed to an IsolatedStorage directory, the directory;
        /// otherwise, null.</param>
        /// <param name="extraTypes">If the object includes data members with type Object, 
        /// the type of the object saveed will be one of these "extra types".</param>
        public static void save(T serializableObject, string fileName, IsolatedStorageFile isolatedStorageDirectory, Type[] extraTypes) {
            saveToDocumentFormat(serializableObject, extraTypes, fileName, isolatedStorageDirectory);
        }

        #endregion

        #region Serialize
        public static string ToBase64(string str)
        {
            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
        }

        public static string FromBase64(string str)
        {
            byte[] x = System.Convert.FromBase64String(str);
            return System.Text.Encoding.UTF8.GetString(x);
        }
        #endregion

        #endregion

        #region Private Static Methods

        private static FileStream createFileStream(IsolatedStorageFile isolatedStorageFolder, string path) {
            FileStream fs = null;
            if (isolatedStorageFolder == null) {
                fs = new FileStream(path, FileMode.OpenOrCreate);
            } else {
                fs = new IsolatedStorageFileStream(path, FileMode.OpenOrCreate, isolatedStorageFolder);
            }
            return fs;
        }

        private static T loadFromBinaryFormat(string path, IsolatedStorageFile isolatedStorageFolder) {
            T obj = null;
            using (FileStream fs = createFileStream(isolatedStorageFolder, path)) {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = ExpectedTypesBinder.Instance;
                obj = formatter.Deserialize(fs) as T;
            }
            return obj;
        }

        private static T loadFromDocumentFormat(Type[] extraTypes, string path, IsolatedStorageFile isolatedStorageFolder) {
            T obj = null;
            using (TextReader sr = createTextReader(isolatedStorageFolder, path)) {
                obj = createXmlSerializer(extraTypes, null).Deserialize(sr) as T;
            }
            return obj;
        }

        public static T loadFromXmlString(Type[] extraTypes, string xml) {
            T obj = null;
            using (TextReader sr = new StringReader(xml)) {
                obj = createXmlSerializer(extraTypes, null).Deserialize(sr) as T;
            }
            return obj;
        }

        private static StringExporter saveToXmlExporter(Type[] extraTypes, T serializableObject, XmlWriterSettings settings)
        {
            return new StringExporter(saveToXmlString(extraTypes, serializableObject,settings));
        }

        private static string saveToXmlString(Type[] extraTypes, T serializableObject, XmlWriterSettings settings, XmlSerializerNamespaces namespaces = null)
        {
            XmlSerializer ser = createXmlSerializer(extraTypes, serializableObject);
            StringBuilder result = new StringBuilder();
            TextWriter writer = new StringWriter(result);
            if (settings != null)
            {
                ser.Serialize(XmlWriter.Create(writer, settings), serializableObject, namespaces);
            }
            else
            {
                ser.Serialize(writer, serializableObject, namespaces);
            }
            return result.ToString();
        }

        private static TextReader createTextReader(IsolatedStorageFile isolatedStorageFolder, string path) {
            TextReader sr = null;
            if (isolatedStorageFolder == null) {
                sr = new StreamReader(path);
            }
            else {
                sr = new StreamReader(new IsolatedStorageFileStream(path, FileMode.Open, isolatedStorageFolder));
            }
            return sr;
        }

        private static TextWriter createTextWriter(IsolatedStorageFile isolatedStorageFolder, string path) {
            TextWriter sr = null;
            if (isolatedStorageFolder == null) {
                sr = new StreamWriter(path);
            }
            else {
                sr = new StreamWriter(new IsolatedStorageFileStream(path, FileMode.Create, isolatedStorageFolder));
            }
            return sr;
        }

        private static XmlSerializer createXmlSerializer(Type[] extraTypes, T obj = null) {
            Type serType = typeof(T);
            if (obj != null)
                serType = obj.GetType();
            XmlSerializer ser = null;
            if (extraTypes != null) {
                ser = new XmlSerializer(serType, extraTypes);
            }
            else {
                ser = new XmlSerializer(serType);
            }
            return ser;
        }

        private static void saveToDocumentFormat(T serializableObject, Type[] extraTypes, string path, IsolatedStorageFile isolatedStorageFolder) {
            using (TextWriter sw = createTextWriter(isolatedStorageFolder, path)) {
                createXmlSerializer(extraTypes, null).Serialize(sw, serializableObject);
            }
        }

        private static void saveToBinaryFormat(T serializableObject, string path, IsolatedStorageFile isolatedStorageFolder) {
            using (FileStream fs = createFileStream(isolatedStorageFolder, path)) {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(fs, serializableObject);
            }
        }
        #endregion

        /// <summary>
        /// Lets a binary file name only the types that make up T: T, the types of its serialized
        /// fields, their generic arguments and elements, and for a Dictionary the comparer and
        /// pairs it writes. Any other type in the file stops the load with a SerializationException.
        /// The types depend on T alone, so one binder per T is built, at the first binary load, and
        /// only read after that.
        /// </summary>
        private sealed class ExpectedTypesBinder : SerializationBinder {
            public static readonly ExpectedTypesBinder Instance = new ExpectedTypesBinder();

            private readonly Dictionary<string, Type> m_expectedTypes = new Dictionary<string, Type>();

            private ExpectedTypesBinder() {
                addExpectedType(typeof(T));
            }

            private void addExpectedType(Type type) {
                if (type.FullName == null || m_expectedTypes.ContainsKey(type.FullName)) {
                    return;
                }
                m_expectedTypes.Add(type.FullName, type);
                if (type.HasElementType) {
                    addExpectedType(type.GetElementType());
                }
                if (type.IsGenericType) {
                    Type[] arguments = type.GetGenericArguments();
                    foreach (Type argument in arguments) {
                        addExpectedType(argument);
                    }
                    if (type.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
                        addExpectedType(typeof(KeyValuePair<,>).MakeGenericType(arguments));
                        addExpectedType(typeof(EqualityComparer<>).MakeGenericType(arguments[0]).GetProperty("Default").GetValue(null).GetType());
                    }
                }
                for (Type declaring = type; declaring != null; declaring = declaring.BaseType) {
                    foreach (FieldInfo field in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (!field.IsNotSerialized) {
                            addExpectedType(field.FieldType);
                        }
                    }
                }
            }

            public override Type BindToType(string assemblyName, string typeName) {
                Type type;
                if (!m_expectedTypes.TryGetValue(typeName, out type)) {
                    throw new SerializationException(string.Format("The file names the type {0}, which is no part of {1}.", typeName, typeof(T).FullName));
                }
                return type;
            }
        }
    }
}
