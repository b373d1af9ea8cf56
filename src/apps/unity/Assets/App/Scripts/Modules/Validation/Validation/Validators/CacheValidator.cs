/*
 * Checks the database cache by reading every configured table, then optionally wiping the cache,
 * writing the read objects back, reloading them and comparing the two copies. StartValidation is
 * the coroutine that drives this. It waits for the cache to go idle, resets the shared result
 * dictionaries, runs TestReads and then TestWrites, and sets the state from whether any failure
 * was recorded. _currentCache holds what the first read returned and serves both as the source for
 * the rewrite and as the reference for the comparison. _failedReads collects read, write and
 * mismatch failures together, and DrawStatus renders all of it with IMGUI labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using UnityEngine;
using static GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Helper;
using Object = System.Object;

namespace GalsaNia.Quatatia.Modules.Validation.Validators
{
    public class CacheValidator : IValidation
    {
        private ValidationState _currentValidationState;

        /// <summary>
        /// Maps each table name to the objects from the first read. It stays null until a
        /// validation starts, which is why DrawStatus checks it before listing.
        /// </summary>
        private Dictionary<string, List<object>> _currentCache;

        /// <summary>
        /// Maps a table name or write entry path to a failure text, and any entry makes the run end
        /// in the error state. Keys must be distinct, since Dictionary.Add throws on a repeated
        /// key.
        /// </summary>
        private Dictionary<string, string> _failedReads = new Dictionary<string, string>();

        /// <summary>
        /// When false, StartValidation stops after the read pass and the cache contents are left
        /// untouched.
        /// </summary>
        private bool alsoTestWrites = true;

        public CacheValidator()
        {
        }

        /// <summary>
        /// Runs inside an IMGUI pass, so it only reads state and may show partial results mid-run.
        /// Each table is listed as dash, name and count, so a table T holding 12 objects reads
        /// "-T(12)".
        /// </summary>
        public void DrawStatus()
        {
            GUILayout.Label("Cache:", ValidationGUI.GetValidationGUIStyle(ValidationStyle.normal));
            switch (_currentValidationState)
            {
                case ValidationState.waiting:
                case ValidationState.testing:
                    GUILayout.Label(_currentValidationState.ToString());
                    break;
                case ValidationState.success:
                    GUILayout.Label("success", ValidationGUI.GetValidationGUIStyle(ValidationStyle.success));
                    break;
                case ValidationState.error:
                    GUILayout.Label("failed", ValidationGUI.GetValidationGUIStyle(ValidationStyle.error));
                    break;
            }

            if (_currentCache != null && _currentCache.Count > 0)
            {
                GUILayout.Label("cached data:", ValidationGUI.GetValidationGUIStyle(ValidationStyle.success));
                foreach (var table in _currentCache.Keys)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(
                        "-" + table + "(" + _currentCache[table].Count + ")",
                        ValidationGUI.GetValidationGUIStyle(ValidationStyle.success)
                    );
                    GUILayout.EndHorizontal();
                }
            }

            if (_failedReads.Count > 0)
            {
                GUILayout.Label("Failed reads:", ValidationGUI.GetValidationGUIStyle(ValidationStyle.error));
                foreach (var failedRead in _failedReads.Keys)
                {
                    GUILayout.Label(
                        "-" + failedRead + " " + _failedReads[failedRead],
                        ValidationGUI.GetValidationGUIStyle(ValidationStyle.error)
                    );
                }
            }
        }

        /// <summary>
        /// Each yield return null waits one step of whatever drives the enumerator. The state stays
        /// waiting until the cache stops reporting busy, so the reads never overlap a pending cache
        /// operation.
        /// </summary>
        public IEnumerator StartValidation()
        {
            _currentValidationState = ValidationState.waiting;
            while (DBCache.Instance.CacheIsBusy)
            {
                yield return null;
            }

            _currentValidationState = ValidationState.testing;
            // Fresh dictionaries on every run keep the results of an earlier run from mixing into
            // this one.
            _currentCache = new Dictionary<string, List<object>>();
            _failedReads = new Dictionary<string, string>();

            TestReads();
            if (alsoTestWrites)
            {
                // Yielding the nested enumerator lets a Unity coroutine finish TestWrites,
                // including its busy-wait, before the verdict below is decided.
                yield return TestWrites();
            }

            // Every kind of failure counts toward the verdict, so a single unreadable table fails
            // the whole cache check.
            if (_failedReads.Count > 0)
            {
                _currentValidationState = ValidationState.error;
            }
            else
            {
                _currentValidationState = ValidationState.success;
            }

            yield break;
        }
        
        /// <summary>
        /// Stores each table that Fetch reports as present, using the out flag rather than the
        /// list, so an empty but present table still counts as read. Absent tables become failures
        /// and are left out of the write test.
        /// </summary>
        private void TestReads()
        {
            var tableNames = DBCacheConfig.Tables;
            var cacheObjects = new List<object>();

            foreach (var tableName in tableNames)
            {
                bool table_was_present;
                var cache_loaded = DBCache.Instance.CacheHandler.Fetch<object>(tableName, out table_was_present);

                if (!table_was_present)
                {
                    _failedReads.Add(tableName, "could not be read");
                    continue;
                }

                _currentCache.Add(tableName, cache_loaded);
            }
        }

        /// <summary>
        /// Runs a destructive round trip: the cache is cleared and rebuilt solely from the objects
        /// held in _currentCache. Afterwards the cache contains only what the read pass returned.
        /// </summary>
        private IEnumerator TestWrites()
        {
            DBCache.Instance.CacheHandler.ClearCache();
            DBCache.Instance.CacheHandler.OnCacheWriteError = OnWriteError;
            foreach (var table in _currentCache)
            {
                int i = 0;
                foreach (var o in table.Value)
                {
                    // Entry keys are the table name plus the object's position, so the third
                    // object of table T is stored as "T2".
                    DBCache.Instance.CacheHandler.Insert(table.Key, o, table.Key + i);
                    i++;
                }
            }

            DBCache.Instance.WriteCache();
            while (DBCache.Instance.CacheIsBusy)
            {
                yield return null;
            }

            //reload

            var compareCache = new Dictionary<string, List<object>>();
            foreach (var tableName in DBCacheConfig.Tables)
            {
                bool table_was_present;
                var cache_loaded = DBCache.Instance.CacheHandler.Fetch<object>(tableName, out table_was_present);

                if (!table_was_present)
                {
                    continue;
                }

                compareCache.Add(tableName, cache_loaded);
            }

            // compare
            foreach (var x in _currentCache)
            {
                List<object> compare;
                // A table that read fine the first time but is absent after the rewrite is
                // reported as not loadable twice.
                if (!compareCache.TryGetValue(x.Key, out compare))
                {
                    _failedReads.Add(x.Key, " could not be loaded twice");
                    continue;
                }

                if (!SerializationValid(compare, x.Value, x.Key))
                {
                    _failedReads.Add(x.Key, " was different after second serialization");
                }
            }
        }

        /// <summary>
        /// Decides whether two lists hold the same content in any order, and different counts fail
        /// at once. Localization responses are paired one to one: each compare item needs an
        /// unpaired item in other whose Loca holds every one of its keys with an equal string
        /// value. Keys found only in the candidate are not checked. Every other type is compared by
        /// serialized strings, where each item of other must match some serialized compare item.
        /// For example, [A,B] against [B,A] passes.
        /// </summary>
        private bool SerializationValid(List<object> compare, List<object> other, string table)
        {
            if (compare.Count != other.Count)
            {
                return false;
            }
            if (compare.Count > 0 && compare[0] is GetLocalizationTableResponse)
            {
                List<object> result = new List<object>();
                foreach (GetLocalizationTableResponse thing in compare)
                {
                    var foundEqual = false;
                    foreach (var y in other)
                    {
                        var hasDifferentValue = false;
                        // Items already paired with an earlier compare item are skipped, so one
                        // reloaded item cannot satisfy two originals.
                        if (result.Contains(y))
                        {
                            continue;
                        }
                        var other_t = (GetLocalizationTableResponse) y;
                        if (other_t != null)
                        {
                            foreach (DictionaryEntry key in thing.Loca)
                            {
                                var containsKey = other_t.Loca.ContainsKey(key.Key);
                                string str = !containsKey ? null : other_t.Loca[key.Key].ToString();
                                var areEqual = key.Value.ToString() == str;
                                if (containsKey && areEqual)
                                {
                                    continue;
                                }
                                hasDifferentValue = true;
                                break;
                            }
                        }

                        if (!hasDifferentValue)
                        {
                            result.Add(y);
                            foundEqual = true;
                            break;
                        }
                    }

                    if (!foundEqual)
                    {
                        return false;
                    }
                }
            }
            else
            {
                var vos = new List<string>();
                foreach (var first in compare)
                {
                    vos.Add(Converter.SerializeObject(first));
                }

                foreach (var next in other)
                {
                    string seconds = Converter.SerializeObject(next);
                    var found = false;
                    foreach (var first in vos)
                    {
                        if (first == seconds)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Registered in TestWrites and called for each failed write, keyed by the entry path the
        /// handler reports.
        /// </summary>
        private void OnWriteError(Exception exception, string entryPath)
        {
            _failedReads.Add(entryPath, " could not be written");
        }
    }
}
