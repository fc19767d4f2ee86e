/*
 * Dictionary wrapper whose Get, Add and Remove each run under one shared lock object and report
 * the outcome as a GPResult instead of throwing. Every exception from the inner dictionary is
 * caught and turned into E_EXCEPTION, with the method name and exception text placed in
 * ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Resources;

namespace MIREVO
{
    internal class GPSyncDictionary<Tkey, TValue>
    {

        /// <summary>
        /// Returns S_OK with the value when the key is found, S_FALSE with tValue left at default
        /// when it is not, and E_EXCEPTION on failure, for example a null key.
        /// </summary>
        public GPResult Get(Tkey tKey, out TValue tValue)
        {
            GPResult gpResult = new GPResult();
            tValue = default(TValue);

            try
            {
                lock (_SyncLock)
                {
                    bool isExists = this._dictionary.TryGetValue(tKey, out tValue);

                    if (!isExists)
                    {
                        // The early return leaves the lock block, which releases the lock.
                        gpResult.ErrorCode = GPResult.S_FALSE;
                        return gpResult;
                    }
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetValue(...) :- " + e.ToString();
            }


            return gpResult;
        }


        /// <summary>
        /// A duplicate or null key makes Dictionary.Add throw, so the result is E_EXCEPTION and the
        /// existing entry is left unchanged.
        /// </summary>
        public GPResult Add(Tkey tKey, TValue tValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                lock (_SyncLock)
                {
                    this._dictionary.Add(tKey, tValue);
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Add(...) :- " + e.ToString();
            }


            return gpResult;
        }

        public GPResult Remove(Tkey tKey)
        {
            GPResult gpResult = new GPResult();

            try
            {
                lock (_SyncLock)
                {
                    // The bool from Remove is ignored, so a key that is absent still yields S_OK.
                    this._dictionary.Remove(tKey);
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Remove(...) :- " + e.ToString();
            }


            return gpResult;
        }


        Dictionary<Tkey, TValue> _dictionary = new Dictionary<Tkey, TValue>();
        /// <summary>
        /// The one lock shared by all three methods.
        /// </summary>
        object _SyncLock = new Object();
    }
}
