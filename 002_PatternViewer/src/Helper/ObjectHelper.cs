/*
 * Copies, compares, loads and saves the viewer's model objects and settings lists, all through
 * XmlSerializer. The typed Clone overloads all funnel into one serialize-then-deserialize round
 * trip, and IsEqual compares two objects by their serialized text. The Read and Save helpers build
 * a serializer and hand it to a shared core that reports errors to ExceptionHandler instead of
 * throwing, so a failed read comes back as null. Find and FindSet are registered as extra types
 * wherever FindBase objects are stored, and cloning a FindSet reconnects its non-serialized links
 * afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using PatternViewer;
using PatternViewer.Model;

namespace PatternViewer.Helper
{
    internal class ObjectHelper
    {
        /// <summary>
        /// Clones the object.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        private static object CloneObject (object obj)
        {
            try
            {
                Util.NotNull(obj, "obj", "CloneObject");

                // A deep copy comes from round-tripping through XML, so only members the
                // serializer writes survive, and the type needs a public parameterless
                // constructor.
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(obj.GetType());
                xs.Serialize (memoryStream, obj);

                byte[] memoryStreamBuffer = memoryStream.GetBuffer();
                // The clone is read from a new stream over the same bytes starting at position 0,
                // so the first stream never has to be rewound.
                MemoryStream memoryStreamClone = new MemoryStream(
                    memoryStreamBuffer);
                object clone = xs.Deserialize(memoryStreamClone);
                
                memoryStream.Close();
                memoryStreamClone.Close();


                return clone;
            }
            catch (Exception ex)
            {
                // The failure is reported and then rethrown, so every typed Clone overload passes
                // the original exception up to its caller.
                ExceptionHandler.Handle("Error cloning object:" + obj, ex);
                throw;
            }
        }

        public static ColumnInfo Clone(ColumnInfo obj)
        {
            // The cast holds because the serializer was built from obj.GetType(), so the result
            // has the argument's runtime type.
            return (ColumnInfo) CloneObject (obj);
        }

        public static ColumnSet Clone(ColumnSet obj)
        {
            return (ColumnSet)CloneObject(obj);
        }

        public static ObservableCollection<ColumnSet> Clone(
            ObservableCollection<ColumnSet> obj)
        {
            return (ObservableCollection<ColumnSet>) CloneObject (obj);
        }

        public static ObservableCollection<VariableSet> Clone(
            ObservableCollection<VariableSet> obj)
        {
            return (ObservableCollection<VariableSet>)CloneObject(obj);
        }

        public static VariableSet Clone(VariableSet obj)
        {
            return (VariableSet)CloneObject(obj);
        }

        public static Variable Clone(Variable obj)
        {
            return (Variable) CloneObject (obj);
        }

        public static CellModel Clone(CellModel obj)
        {
            return (CellModel)CloneObject(obj);
        }

        
        public static string ToXml(object obj)
        {
            try
            {
                Util.NotNull(obj, "obj", "ToXml");

                StringWriter sw = new StringWriter();
                XmlSerializer serializer = new XmlSerializer(obj.GetType());

                // The text includes the XML declaration and every serialized member, and IsEqual
                // compares this whole string.
                serializer.Serialize(sw, obj);

                return sw.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle("Error serializing object to XML:" + obj, ex);
                throw;
            }
        }

        public static bool IsEqual(object obj1, object obj2)
        {
            // Two nulls count as unequal, just like one null.
            if (obj1 == null || obj2 == null)
            {
                return false;
            }

            string xml1 = ToXml(obj1);
            string xml2 = ToXml(obj2);

            // Equality is by serialized form, so members the serializer skips, such as a FindSet's
            // Parent or MarkerBar, never make two objects differ.
            return xml1 == xml2;
        }

        public static ObservableCollection<PatternViewProperties> ReadMRUFiles(
            string path)
        {
            // Find and FindSet are registered so that instances of them reached from the list are
            // written with their concrete type and read back as that type.
            XmlSerializer serializer = new XmlSerializer(
                     typeof(ObservableCollection<PatternViewProperties>),
                     new Type[] { typeof(Find), typeof(FindSet) });
            return (ObservableCollection<PatternViewProperties>)Read(path,
                                                                     serializer);
        }

        public static void SaveMRUFiles(string path,
                                        ObservableCollection<PatternViewProperties> obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType(),
                                                         new Type[] { typeof(Find), typeof(FindSet) });
            Save(path, obj, serializer);
        }

        public static ObservableCollection<ColumnSet> ReadColumns(string path)
        {
            ObservableCollection<ColumnSet> colSetList =
                (ObservableCollection<ColumnSet>)Read(path,
                                                      typeof(ObservableCollection<ColumnSet>));
            // Read returns null both when the file is missing and when it fails to parse.
            if (colSetList == null)
            {
                return null;
            }

            // Make Sure that all the regular expressions are valid

            string text = null;
            // This validation pass only warns, and columns with bad patterns stay in the returned
            // list.
            foreach (ColumnSet colSet in colSetList)
            {
                foreach (ColumnInfo col in colSet.Columns)
                {
                    try
                    {
                        if (col.Type == ColumnInfo.ColumnType.PostRegEx ||
                            col.Type == ColumnInfo.ColumnType.PreRegEx)
                        {
                            // text is set before RegEx is read so the warning shows the failing
                            // pattern, but it is not reset between columns, so a throw from
                            // Exp.Text reports the previous column's text or null.
                            text = col.Exp.Text;
                            // The value is unused, because reading RegEx inside the try is the
                            // check itself, and any exception from it becomes a warning box
                            // instead of stopping the load.
                            System.Text.RegularExpressions.Regex regex = col.Exp.RegEx;
                        }
                    }
                    catch (Exception e)
                    {
                        string msg = "Error in Regular Expression While reading column:" +
                                     "Text=" + text +
                                     "\r\n" +
                                     "Error:" + e.Message;

                        MessageBox.Show(msg,
                                        "Error in Regular Expression",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Warning);
                    }
                }
            }

            return colSetList;
        }

        public static Preferences ReadPreferences(string path)
        {
            return (Preferences)Read(path, typeof(Preferences));
        }

        public static ObservableCollection<VariableSet> ReadVariables(string path)
        {
            return (ObservableCollection<VariableSet>)Read(path,
                                                           typeof (ObservableCollection<VariableSet>));
        }

        public static ObservableCollection<string> ReadQuickFinds(string path)
        {
            return (ObservableCollection<string>)Read(path,
                                                      typeof(ObservableCollection<string>));
        }

        private static object Read(string path, XmlSerializer serializer)
        {
            try
            {
                // A missing file is a normal case, and it yields null without any error report.
                if (!File.Exists(path))
                {
                    return null;
                }

                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    return serializer.Deserialize(fs);
                }
            }
            catch (Exception ex)
            {
                // The exception is handled but not rethrown, so the caller gets null and cannot
                // tell a bad file from a missing one.
                ExceptionHandler.Handle("Error reading file.\r\n" + path, ex);
            }

            return null;
        }

        private static object Read(string path, Type type)
        {
            XmlSerializer serializer = new XmlSerializer(type);

            return Read(path, serializer);
        }

        public static void Save(string path, object obj, XmlSerializer serializer)
        {
            try
            {
                Util.NotNull(obj, "obj", "SaveObject");

                if (File.Exists(path))
                {
                    // Resetting the attributes clears read-only, so FileMode.Create below can
                    // truncate and overwrite the file.
                    File.SetAttributes(path, FileAttributes.Normal);
                }

                // File.Exists returns false for a null or empty path, so this check is the first
                // one that rejects such a path.
                if (String.IsNullOrEmpty(path))
                {
                    throw new Exception("File path is empty");
                }

                
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    serializer.Serialize(fs, obj);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported but not rethrown, so the caller is not told that the save
                // failed.
                ExceptionHandler.Handle("Error saving object:" + obj, ex);
            }
        }

        public static void Save(string path, object obj)
        {
            // obj must be non-null, because GetType runs here before the inner Save checks it.
            XmlSerializer serializer = new XmlSerializer(obj.GetType());

            Save(path, obj, serializer);
        }

        public static ObservableCollection<FindBase> ReadSearches(string path)
        {
            // The collection is declared as FindBase, and listing Find and FindSet lets each item
            // be written and restored as its concrete type.
            XmlSerializer serializer =
                new XmlSerializer(typeof (ObservableCollection<FindBase>),
                                  new Type[] {typeof(Find), typeof(FindSet)});

            return (ObservableCollection<FindBase>)Read(path, serializer);

        }

        public static void SaveSearches(string path, ObservableCollection<FindBase> obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType(),
                                                         new Type[] {typeof (Find), typeof (FindSet)});
            Save(path, obj, serializer);
        }

        public static PatternViewProperties Clone(PatternViewProperties obj)
        {
            return (PatternViewProperties)CloneObject(obj);
        }

        public static Find Clone(Find obj)
        {
            return (Find)CloneObject(obj);
        }

        public static FindSet Clone(FindSet f)
        {
            FindSet findSet = (FindSet)CloneObject(f);

            // The marker bar is not serialized, so the clone shares the source's object by
            // reference.
            findSet.MarkerBar = f.MarkerBar;


            // must do this because Parent and markerbar are not serialized
            for (int i = 0; i < f.Finds.Count; i++)
            {
                // The clone's Finds keep the source's count and order, so index i matches. For
                // example, a set of three finds gives three cloned finds whose Parent is the new
                // set, while their Matches and MarkerBar are the same objects as the originals'.
                findSet.Finds[i].Parent = findSet;
                findSet.Finds[i].Matches = f.Finds[i].Matches;
                findSet.Finds[i].MarkerBar = f.Finds[i].MarkerBar;
            }

            return findSet;
        }

        public static FindBase Clone(FindBase obj)
        {
            // Anything that is not a Find is cast to FindSet, so any other FindBase subtype throws
            // InvalidCastException.
            if (obj is Find)
            {
                return Clone((Find)obj);
            }

            return Clone((FindSet)obj);
        }

        public static ObservableCollection<FindBase> Clone(ObservableCollection<FindBase> findResults)
        {
            ObservableCollection<FindBase> clone =
                new ObservableCollection<FindBase>();

            // Each item is cloned separately rather than serializing the whole collection, so
            // every FindSet goes through the overload that restores its links.
            for (int i = 0; i < findResults.Count; i++)
            {
                FindBase find = findResults[i];
                clone.Add(Clone(find));
            }

            return clone;
        }
    }
}
