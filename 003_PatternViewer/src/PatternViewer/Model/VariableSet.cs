/*
 * A variable set is a named, observable list of variables with its own id, and all sets share one
 * static registry, AllVariableSets. GetVariableSet searches that registry for a set by id, and
 * DefaultVariableSet looks up the fixed DefaultId there.
 */
using System;
using System.Collections.ObjectModel;

namespace PatternViewer.Model
{
    public class VariableSet : PropertyNotifier
    {
        public const string DefaultId = "F33F342A-D76E-4d85-B41C-FA1D5B2D980A";
        string name = "";
        ObservableCollection<Variable> variables = new ObservableCollection<Variable>();
        /// <summary>
        /// Each new set gets a fresh GUID string until Id is set.
        /// </summary>
        string id = System.Guid.NewGuid().ToString();
        bool readOnly;

        public bool ReadOnly {
            get {
                return readOnly;
            }
            set {
                readOnly = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string Id {
            get {
                return id;
            }
            set {
                id = value;
            }
        }
        public static VariableSet DefaultVariableSet {
            get {                
                return GetVariableSet(DefaultId); 
            }
        }

        public VariableSet() { }
        
        /// <summary>
        /// Linear search in registry order: the first set with a matching id wins, and null comes
        /// back when none matches, so DefaultVariableSet is null until a set with DefaultId is
        /// added.
        /// </summary>
        public static VariableSet GetVariableSet(string id) {
            foreach (VariableSet v in AllVariableSets) {
                if (v.Id == id) {
                    return v;
                }
            }
            return null;
        }

        static ObservableCollection<VariableSet> allVariableSets = new ObservableCollection<VariableSet>();
        public static ObservableCollection<VariableSet> AllVariableSets { 
            get {
                return allVariableSets;
            }
            // Replacing the registry swaps the static collection itself; code holding the old
            // collection does not see the new one.
            set {
                allVariableSets = value;
            }
        }
        
        public ObservableCollection<Variable> Variables {
            get {
                return variables;
            }
            set {
                variables = value;
                NotifyPropertyChanged("Variables");
            }
        }
        [System.Xml.Serialization.XmlAttribute]
        public string Name {
            get {
                return name;
            }
            set {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public override string ToString() {
            return name;
        }
    }
}
