/*
 * Wraps one keyed value and tells subscribers when it changes. Assigning Data stores the value,
 * marks it initialized and notifies at once, first through OnDataChanged and then through
 * OnLateDataChanged. A caller can instead set ScheduledNotificationRequested and later call
 * ExecuteScheduledNotification, which notifies only while that flag is set; any notification
 * clears it. The explicit IDataContainer members dispose the container and report its subscribed
 * handlers as text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace JALVEDOR.DC
{
    public class DataContainer<Type> : IDataContainer
    {
        // Event declaration
        public delegate void DataChangedDelegate(Type pData);
        public event DataChangedDelegate OnDataChanged;
        public event DataChangedDelegate OnLateDataChanged;
        Type dataObj;

        /// <summary>
        /// Key-only form: the value is the type's default and IsInitialized stays false until Data
        /// is first assigned.
        /// </summary>
        internal DataContainer(string pKey)
        {
            dataObj = default(Type);
            IsDisposed = false;
            IsInitialized = false;
            Key = pKey;
        }

        internal DataContainer(Type pData, string pKey)
        {
            dataObj = pData;
            IsDisposed = false;
            IsInitialized = true;
            Key = pKey;
        }

        void IDataContainer.Dispose()
        {
            OnDataChanged = null;
            IsDisposed = true;
        }

        string IDataContainer.GetAllListeners()
        {
            String result = string.Empty;
            // While the value is null, including a reference-type container built from a key only,
            // the result is empty even if handlers are subscribed.
            if (null != dataObj) {
                string dataName = dataObj.GetType().ToString();
                string dataChangeDelegatesText = GetDelegateListText(OnDataChanged, dataName + " OnDataChanged");
                string dataLateChangeDelegatesText = GetDelegateListText(OnLateDataChanged, dataName + " OnLateDataChanged");
                if (!string.IsNullOrEmpty(dataChangeDelegatesText)) {
                    result += dataChangeDelegatesText;
                }
                // The newline goes between the two blocks only when both have text.
                if (!string.IsNullOrEmpty(dataChangeDelegatesText) && !string.IsNullOrEmpty(dataLateChangeDelegatesText)) {
                    result += "\n";
                }
                if (!string.IsNullOrEmpty(dataLateChangeDelegatesText)) {
                    result += dataLateChangeDelegatesText;
                }
            }
            return result;
        }

        public bool IsDisposed { get; private set; }
        public bool IsInitialized { get; private set; }
        public string Key { get; private set; }
        public bool ScheduledNotificationRequested { get; set; }

        public Type Data
        {
            set
            {
                dataObj = value;
                IsInitialized = true;

                NotifyChange();
            }
            get
            {
                return dataObj;
            }
        }

        public void NotifyChange()
        {
            if (null != OnDataChanged) {
                // Handlers receive the current value; OnLateDataChanged runs only after every
                // OnDataChanged handler has returned.
                OnDataChanged(Data);
            }
            if (null != OnLateDataChanged) {
                OnLateDataChanged(Data);
            }
            // Cleared after every notification, so a direct Data assignment also consumes a
            // pending scheduled one.
            ScheduledNotificationRequested = false;
        }

        public void ExecuteScheduledNotification()
        {
            if (ScheduledNotificationRequested) {
                NotifyChange();
            }
        }

        private string GetDelegateListText(DataChangedDelegate pEvent, string pEventName)
        {
            string result = string.Empty;
            if (null != pEvent) {
                StringBuilder sb = new StringBuilder();
                sb.Append("Delegate List for ");
                sb.Append(pEventName);
                sb.Append("\n");
                Delegate[] delegatesList = pEvent.GetInvocationList();
                foreach (Delegate del in delegatesList) {
                    // Static handlers have no Target and are left out, though the header line is
                    // still written.
                    if (null != del.Target) {
                        sb.Append("\t");
                        sb.Append(del.Target.GetType().Namespace);
                        sb.Append(".");
                        sb.Append(del.Target.GetType().Name);
                        sb.Append(".");
                        sb.Append(del.Method.Name);
                        sb.Append("\n");
                    }
                }
                result = sb.ToString();
            }
            return result;
        }
    }
}
