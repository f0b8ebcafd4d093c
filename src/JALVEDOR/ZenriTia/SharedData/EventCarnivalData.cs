/*
 * Holds the event panel's open flag and its list of event items, appended in order. GetList
 * returns the live list, so callers that change it change the stored data. EventCarnivalItemData
 * is a display record of strings plus an EventTaskType. Its constructor sets every string field to
 * empty and Type to Normal, so none start null.
 */
using System.Collections.Generic;



namespace JALVEDOR.ZenriTia.SharedData
{
    public class EventCarnivalData
    {
        public const string EVENT_CARNIVAL_DATA_ID = "JALVEDOR.SharedData.EventCarnivalData";

        public EventCarnivalData()
        {
            isOpen = false;
            EventCarnivalItemList = new List<EventCarnivalItemData>();
        }

		public void SetEventIsOpen( bool pIsOpen )
		{
			isOpen = pIsOpen;
		}

        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
        }

        /// <summary>
        /// Leaves the open flag unchanged; only SetEventIsOpen changes it.
        /// </summary>
        public void Clear()
        {
            EventCarnivalItemList.Clear();
        }

        public int GetCount()
        {
            return EventCarnivalItemList.Count;
        }

        public List<EventCarnivalItemData> GetList()
        {
            return EventCarnivalItemList;
        }
        
        /// <summary>
        /// There is no duplicate check, so adding the same item twice lists it twice.
        /// </summary>
        public void AddEventCarnivalData(EventCarnivalItemData pEventItemInfo)
        {
            EventCarnivalItemList.Add(pEventItemInfo);
        }
        
        private bool isOpen;
        private List<EventCarnivalItemData> EventCarnivalItemList;
    }

    public class EventCarnivalItemData
    {
        public string ButtonComment;
        public EventTaskType Type;
        public string Name;
        public string Comment;        
        public string EventTime;
        public string RewardComment;
        public string TaskId;
        public string ImageIcon;    //Bigger icon 
        public string SmallIcon;    //Smaller icon
        public string EventTypeComment;

		public string Url;
        public string Remark;
        /// <summary>
        /// Start and end times are kept here as plain strings and are not parsed.
        /// </summary>
        public string StartTime;
        public string EndTime;

        public EventCarnivalItemData()
		{
            ButtonComment = string.Empty;
            EventTypeComment = string.Empty;

			Type = EventTaskType.Normal;
            Name = string.Empty;         
			Comment = string.Empty;
			EventTime = string.Empty;
            RewardComment = string.Empty;
            TaskId= string.Empty;
            ImageIcon = string.Empty;
            SmallIcon = string.Empty;
			Url = string.Empty;
            Remark = string.Empty;

			StartTime = string.Empty;
            EndTime = string.Empty;
		}
    }
}
