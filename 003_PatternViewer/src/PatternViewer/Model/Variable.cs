/*
 * A variable pairs a name with an expression and keeps the name following the expression's text.
 * While the name equals the expression's OldText, a change to Text or a swap to another expression
 * copies the new text into Name. Once the name differs, it stays as it is.
 */
using System;
using System.ComponentModel;

namespace PatternViewer.Model
{
    public class Variable : PropertyNotifier
    {                  
        private bool selected;
        private string name = "";
        private Exp exp = new Exp();

        public Variable() {
            exp.PropertyChanged += new PropertyChangedEventHandler(exp_PropertyChanged);
        }
        public Exp Exp {
            get {
                return exp;
            }
            set {
                if (exp == value) {
                    return;
                }
                if (exp == null) {
                    throw new Exception("Variable:" + name + ": Exp=null");
                }
                // Removing a new delegate instance works because delegates for the same method and
                // target compare equal, so the old expression stops calling back.
                exp.PropertyChanged -= new PropertyChangedEventHandler(exp_PropertyChanged);
                if (name == exp.OldText) {
                    Name = value.Text;
                }
                exp = value;
                exp.PropertyChanged += new PropertyChangedEventHandler(exp_PropertyChanged);
                NotifyPropertyChanged("Exp");
            }
        }

        void exp_PropertyChanged(object sender, PropertyChangedEventArgs e) {                        
            // Example: with name "x" and OldText "x", a change of Text to "y" makes the name "y";
            // a name set to "z" by hand is left alone.
            if (e.PropertyName == "Text" && name == exp.OldText) {
                Name = exp.Text;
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
        public bool Selected {
            get {
                return selected;
            }
            set {
                selected = value;
                NotifyPropertyChanged("Selected");
            }
        }
    }
} 
