/*
 * A row enumerator over no rows: MoveNext always returns false and Progress stays 0, while Reset
 * and Dispose do nothing.
 */
using System;
using System.Collections.Generic;

namespace PatternViewer.Model
{
    public class EmptyEnumerator : IRowEnumerator
    {                
        public void Remove() {
            throw new NotImplementedException();
        }       
        public IRowEnumerator GetEnumerator() {
            throw new NotImplementedException();
        }        
        public int Progress {
            get {
                return 0;
            }
        }        
        public RowModel Current {
            get {               
                 throw new NotImplementedException();
            }
        }        
        public void Dispose() {            
        }
        object System.Collections.IEnumerator.Current {
            get {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Returning false on the first call means a foreach over it runs no iterations and never
        /// reads Current.
        /// </summary>
        public bool MoveNext() {
            return false;
        }
        public void Reset() {         
        }
    }
}
