/*
 * Identifies an element by the list of integers on its path from the root, with the root's own
 * path empty. A child path copies its parent's list and appends one number, so paths built from
 * the same parent share that prefix.
 */
namespace GUI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    public class GUI_ID
    {
        public List<int> IDs = new List<int>();

        public GUI_ID() { }

        /// <summary>
        /// A null _Path yields a one-entry path. Copying the parent's list, instead of sharing it,
        /// keeps later edits to the parent from changing the child.
        /// </summary>
        public GUI_ID(GUI_ID _Path, int _AddLast)
        {
            if (_Path != null)
                foreach (int i in _Path.IDs)
                    IDs.Add(i);
            IDs.Add(_AddLast);
        }

        #region Static Functions

        /// <summary>
        /// Returns false when either path is null, including when both are. Otherwise two paths are
        /// equal only if they have the same length and the same number at each position.
        /// </summary>
        public static bool Equals(GUI_ID _A, GUI_ID _B)
        {
            if (_A != null && _B != null)
                if (_A.IDs.Count == _B.IDs.Count)
                {
                    for (int i = 0; i < _A.IDs.Count; i++)
                        if (_A.IDs[i] != _B.IDs[i])
                            return false;
                    return true;

                }
            return false;
        }

        #endregion

        #region Save

        /// <summary>
        /// Writes 4 bytes per entry at offset i*4, so a 3-entry path gives 12 bytes. An empty path
        /// gives an empty array.
        /// </summary>
        public byte[] Save()
        {
            byte[] arr = new byte[IDs.Count * 4];
            for (int i = 0; i < IDs.Count; i++)
                Data_Helper.DataHalper.IntToByteArray(arr, IDs[i], i * 4);


            return arr;
        }

        #endregion

        #region other


        /// <summary>
        /// Joins entries with a backslash, so [0, 2, 5] becomes "0\2\5", and an empty path gives
        /// "".
        /// </summary>
        public override string ToString()
        {
            string str = "";
            for (int i = 0; i < IDs.Count; i++)
            {
                if (i != 0) str += "\\";
                str += IDs[i];
            }

            return str;
        }

        #endregion

    }
}
