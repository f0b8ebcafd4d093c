/*
 * Snapshot of one state's debug output: an ordered list of name/value string pairs plus the state
 * name and the Time.realtimeSinceStartup value at creation. States add pairs through AddData (as
 * FillDebugStateData does), both enumerators walk the same list in insertion order, and ToString
 * prints one indented line per pair after the state name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.StateMachine
{
	public class StateDebugData: IEnumerable<KeyValuePair<string, string>>
	{
        #region Constructors

        public StateDebugData(string pStateName)
        {
            data = new List<KeyValuePair<string, string>>();
            StateName = pStateName;
            Timestamp = Time.realtimeSinceStartup;
        }
    
        #endregion

		#region IEnumerable implementation

		IEnumerator IEnumerable.GetEnumerator()
		{
			return data.GetEnumerator();
		}
		
		#endregion
		
		#region IEnumerable implementation
		
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator ()
		{
			return data.GetEnumerator();
		}
		
		#endregion

        #region Properties

        public string StateName { get; private set; }
        public float Timestamp { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Entries are appended with no key check, so repeated names are kept as separate pairs.
        /// </summary>
        public void AddData(string pName, string pData)
        {
            data.Add(new KeyValuePair<string, string>(pName, pData));
        }

        public override string ToString ()
		{
			// With no entries the result is just the state line.
			string l_outputString = "\nState: " + StateName;
			foreach(KeyValuePair<string, string> l_pair in data)
			{
				l_outputString += "\n\t" + l_pair.Key + ": " + l_pair.Value;
			}
			return l_outputString;
		}
		
		#endregion
		
		#region Fields

        private ICollection<KeyValuePair<string, string>> data;
        #endregion
	}
}
