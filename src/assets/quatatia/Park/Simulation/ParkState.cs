/*
 * Holds a park simulation's timing data: its last backend update time and tick, an offline flag
 * and the latest state data. Assigning ParkStateData calls the onDataReceived callback, when one
 * is set, on every assignment, including null.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using System;

namespace GalsaNia.Quatatia.Park.Simulation
{
    public class ParkState
	{
        public OnDataReceived onDataReceived;

        DateTime _lastSimUpdate;
        private ParkStateData _data;

        public ParkState()
        {
            
        }

        /// <summary>
        /// The time the player's Park was last updated on the backend
        /// </summary>
        public DateTime LastSimUpdate
        {
            get { return this._lastSimUpdate; }
            set { this._lastSimUpdate = value; }
        }

        public DateTime LastSimUpdateWithDiff
        {
            // Shifts the stored time by the client-server time difference.
            get { return LastSimUpdate.Add(DateUtils.ClientServerTimeDiff); }
        }

        public int LastSimTick { get; set; }
		public bool WasOffline { get; set; }

        public ParkStateData ParkStateData
        {
            get
            {
                return _data;
            }
            set
            {
                this._data = value;
                if(onDataReceived != null)
                    onDataReceived();
            }
        }
    }
}
