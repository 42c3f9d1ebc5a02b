/*
 * Wraps an in-memory dictionary that is loaded from a stored string when constructed and written
 * back by a coroutine on the runner's MonoBehaviour. Subclasses supply Load and Save to convert
 * between the string and the dictionary. Members that change the dictionary set a dirty flag, and
 * the coroutine checks it every 0.1 s. Changes made inside a stored value, such as adding to a
 * list, are not seen, so subclasses call SetNeedToSave themselves. The constructor calls the
 * abstract Load before any derived constructor body runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Models;
using WELDAZO.Unity;
using WELDAZO.Unity.PlayerPrefsParameters;
using UnityEngine;

namespace WELDAZO.Runner.Models
{
    public abstract class SavingDictionary<Tkey, Tvalue> : IDictionary<Tkey, Tvalue>
    {
        private readonly PlayerPrefsParameter<string> _save;
        /// <summary>
        /// Starts empty and is replaced as a whole by SetData, so no reference to it should be kept
        /// across loads.
        /// </summary>
        private IDictionary<Tkey, Tvalue> _cash = new Dictionary<Tkey, Tvalue>();
        private bool _needToSave;
        
        
        public SavingDictionary(string saveKey)
        {
            _save = PlayerPrefsParameters.CreateString(saveKey);
            SetData(_save.Value);
            RunnerContext.MonoInstance.StartCoroutine(SaveCoroutine(RunnerContext.MonoInstance));
        }

        #region IDictionary<Tkey, Tvalue>

        protected abstract Dictionary<Tkey ,Tvalue> Load(string save);
        protected abstract string Save(Dictionary<Tkey, Tvalue> save);

        IEnumerator<KeyValuePair<Tkey, Tvalue>> IEnumerable<KeyValuePair<Tkey, Tvalue>>.GetEnumerator()
        {
            return _cash.GetEnumerator();
        }

        public void Add(Tkey key, Tvalue value)
        {
            _cash.Add(key, value);
            // Dictionary.Add throws on a duplicate key before the flag is set, so a failed add
            // causes no save.
            _needToSave = true;
        }

        public bool ContainsKey(Tkey key)
        {
            return _cash.ContainsKey(key);
        }

        public ICollection<Tkey> Keys { get { return _cash.Keys; } }

        public bool Remove(Tkey key)
        {
            var result = _cash.Remove(key);
            _needToSave |= result;
            return result;
        }

        public bool TryGetValue(Tkey key, out Tvalue value)
        {
            return _cash.TryGetValue(key, out value);
        }

        public ICollection<Tvalue> Values { get { return _cash.Values; } }

        public Tvalue this[Tkey key]
        {
            get { return _cash[key]; }
            // Marks the data dirty on every assignment, even when the same value is stored again.
            set { _cash[key] = value; _needToSave = true; }
        }

        #endregion

        #region Enumerable

        public IEnumerator GetEnumerator()
        {
            return _cash.GetEnumerator();
        }

        #endregion

        #region ICollection<KeyValuePair<Tkey, Tvalue>>

        public void Add(KeyValuePair<Tkey, Tvalue> item)
        {
            var count = Count;
            _cash.Add(item);
            // The flag is set only when the count actually grew.
            _needToSave |= Count != count;
        }

        public void Clear()
        {
            _needToSave |= Count != 0;
            _cash.Clear();
        }

        public bool Contains(KeyValuePair<Tkey, Tvalue> item)
        {
            return _cash.Contains(item);
        }

        public void CopyTo(KeyValuePair<Tkey, Tvalue>[] array, int arrayIndex)
        {
            _cash.CopyTo(array, arrayIndex);
        }

        public int Count { get { return _cash.Count; } }

        public bool IsReadOnly { get { return _cash.IsReadOnly; } }

        public bool Remove(KeyValuePair<Tkey, Tvalue> item)
        {
            var result = _cash.Remove(item);
            _needToSave |= result;
            return result;
        }

        #endregion

        /// <summary>
        /// Blank or unparsable data leaves the current content in place, so a bad save never wipes
        /// what is in memory.
        /// </summary>
        protected void SetData(string data)
        {
            if (data.IsNotBlank())
            {
                try
                {
                    if (!string.IsNullOrEmpty(data))
                    {
                        _cash = Load(data);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        protected bool IsNeedToSave { get { return _needToSave; } }

        /// <summary>
        /// Can also clear the flag, as FriendGiftingStatusSaving.Init does to avoid saving
        /// defaults.
        /// </summary>
        protected void SetNeedToSave(bool needToSave)
        {
            _needToSave = needToSave;
        }

        /// <summary>
        /// The flag is cleared before writing, so if Save throws, nothing is retried until the next
        /// change sets it again. The loop ends once the carrier is destroyed, which Unity's
        /// object-to-bool check detects, or disabled.
        /// </summary>
        private IEnumerator SaveCoroutine(MonoBehaviour coroutineCarrier)
        {
            var updatePeriod = new WaitForSeconds(0.1f);
            while (coroutineCarrier && coroutineCarrier.enabled)
            {
                if (_needToSave)
                {
                    _needToSave = false;
                    try
                    {
                        _save.Value = Save(_cash as Dictionary<Tkey, Tvalue>);
                        PlayerPrefs.Save();
                    }
                    catch (Exception)
                    {
                    }
                }

                yield return updatePeriod;
            }
        }
    }
}
