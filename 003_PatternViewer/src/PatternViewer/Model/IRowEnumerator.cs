/*
 * Forward row enumerator that can also remove the current row and report its progress.
 */
using System;
using System.Collections.Generic;

namespace PatternViewer.Model
{
    public interface IRowEnumerator : IEnumerator<RowModel>
    {        
        void Remove();
        int Progress {
            get;
        }
    }
}
