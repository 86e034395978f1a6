/*
 * Small persistent queue of event strings, stored in PlayerPrefs under 50 numbered slot keys and
 * shared through a lazily created singleton. A slot holds data or the empty mark "-", or is
 * missing, which reads back as the unallocated mark "*". Cache writes into the lowest empty or
 * unallocated slot, and Retrieve returns the lowest filled slot and by default empties it. With
 * keepData, the caller clears the slot later through EmptyIndex. Construction deletes trailing
 * empty slots so that later scans stop sooner.
 */
using UnityEngine; 
namespace AppEvents
{
    public class AppEventDataCache
    {
        // singleton
        private static AppEventDataCache _instance;

        // store format : AE_CACHED_DATA_<index>, empty , '-' , undefined : '*'
        private const string PLAYERPREFS_KEY_PREFIX = "AE_CACHED_DATA_";
        private const string EMPTY_SLOT_MARK = "-";
        private const string UNALLOCATED_SLOT_MARK = "*";
        private const int MAX_SLOTS = 50;

        private AppEventDataCache()
        {
            TrimEmptyTailSlots();
        }

        public static AppEventDataCache GetInstance()
        {
            if(_instance == null)
            {
                _instance = new AppEventDataCache();
            }

            return _instance;
        }

        /// <summary>
        /// Finds the run of "-" slots just before the first missing key and deletes those keys. For
        /// example, with "a","-","b","-","-" and then a missing key, _last resets at "b" and
        /// becomes 3, and _border is 5, so keys 3 and 4 are deleted.
        /// </summary>
        private void TrimEmptyTailSlots()
        {
            int _last = -1;                 // index of first slot of the trailing run of empty slots
            int _border = MAX_SLOTS;        // index of first slot that has not been allocated
            string _key, _value;
            for (int i = 0; i < MAX_SLOTS; i++)
            {
                _key = PLAYERPREFS_KEY_PREFIX + i;
                _value = PlayerPrefs.GetString(_key, UNALLOCATED_SLOT_MARK);

                if (_value == EMPTY_SLOT_MARK)
                {
                    if (_last == -1)
                    {
                        _last = i;
                    }
                    continue;
                }

                if (_value == UNALLOCATED_SLOT_MARK)
                {
                    _border = i;
                    break;
                }

                _last = -1;
            }
            
            if(_last > -1)
            {
                // trim the end (the last and the continous empty slots)
                for (int i = _last; i < _border; i++)
                {
                    PlayerPrefs.DeleteKey(PLAYERPREFS_KEY_PREFIX + i);
                }
            }
        }

        public void Cache(string data)
        {
            string _key, _value;
            for (int i=0; i < MAX_SLOTS; i++)
            {
                _key = PLAYERPREFS_KEY_PREFIX + i;
                _value = PlayerPrefs.GetString(_key, UNALLOCATED_SLOT_MARK);

                // If all 50 slots hold data, the loop finishes without writing and the data is
                // dropped.
                if(_value == EMPTY_SLOT_MARK ||
                    _value == UNALLOCATED_SLOT_MARK)
                {
                    PlayerPrefs.SetString(_key, data);
                    break;
                }
            }
        }
        
        public CachedEventData Retrieve(bool keepData = false)
        {
            string _key, _value;
            for (int i = 0; i < MAX_SLOTS; i++)
            {
                _key = PLAYERPREFS_KEY_PREFIX + i;
                _value = PlayerPrefs.GetString(_key, UNALLOCATED_SLOT_MARK);
                // The scan stops at the first missing key, so filled slots after such a gap are
                // never returned.
                if (_value == UNALLOCATED_SLOT_MARK)
                {
                    break;
                }

                if (_value != EMPTY_SLOT_MARK)
                {
                    // With keepData the slot stays filled, and the returned index can later be
                    // passed to EmptyIndex once the data has been handled.
                    if (!keepData)
                    {
                        EmptyIndex(i);
                    }
                    
                    return new CachedEventData(i, _value);
                }                
            }

            return null;
        }

        public void EmptyIndex(int index)
        {
            string _key = PLAYERPREFS_KEY_PREFIX + index;
            PlayerPrefs.SetString(_key, EMPTY_SLOT_MARK);
        }

        public void EmptyIndex(CachedEventData data)
        {
            EmptyIndex(data.index);
        }
    }


    /// <summary>
    /// Pairs a slot's data with its index so the slot can be emptied after a Retrieve(keepData:
    /// true).
    /// </summary>
    public class CachedEventData
    {
        public int index;
        public string data;

        public CachedEventData(int index, string data)
        {
            this.index = index;
            this.data = data;
        }
    }
}
