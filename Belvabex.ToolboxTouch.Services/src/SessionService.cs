/*
 * Stores, reads and removes values by key in Akavache's LocalMachine blob cache, turning its
 * observables into tasks. Both existence checks block on the read and report false for any
 * failure. Get returns default(T) for a missing key. RemoveAll sets the cache's application name
 * and initializes Akavache before clearing every entry.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Akavache;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;

namespace Belvabex.ToolboxTouch.Services
{
    public class SessionService : ISessionService
    {
        public bool ContainsKey<T>(string key)
        {
            var containsKey = false;

            try
            {
                // Blocking on Result throws for a missing key or for a value that cannot be read
                // as T, so any such failure ends in a catch below and the method returns false; a
                // value that reads back returns true.
                var result = BlobCache.LocalMachine.GetObject<T>(key).ToTask();
                var got = result.Result;

                if (result != null)
                {
                    containsKey = true;
                }
            }
            catch (KeyNotFoundException)
            {
                containsKey = false;
            }
            catch
            {
                containsKey = false;
            }
            return containsKey;
        }

        public bool Contains(string key)
        {
            var contains = false;

            try
            {
                // Same check as ContainsKey, but it reads the raw stored bytes, so the answer does
                // not depend on the value deserializing into any type.
                var result = BlobCache.LocalMachine.Get(key).ToTask();
                var got = result.Result;

                if (result != null)
                {
                    contains = true;
                }
            }
            catch (KeyNotFoundException)
            {
                contains = false;
            }
            catch
            {
                contains = false;
            }
            return contains;
        }

        /// <summary>
        /// A read already faulted at this point is replaced by default(T); a read still running
        /// gives default(T) when it ends in a missing key; any other failure is thrown when awaited.
        /// </summary>
        public async Task<T> Get<T>(string key)
        {
            var result = BlobCache.LocalMachine.GetObject<T>(key).ToTask();
            if (result == null || result.Exception != null)
            {
                //If the key doesn't exist return the default value
                return default(T);
            }
            try
            {
                // Awaiting unwraps the fault, so a missing key reaches the KeyNotFoundException
                // handler directly; ConfigureAwait(false) lets the rest run off the caller's
                // context.
                return await result.ConfigureAwait(false);
            }
            catch (KeyNotFoundException)
            {
                return default(T);
            }
        }

        public Task Remove(string key)
        {
            return BlobCache.LocalMachine.Invalidate(key).ToTask();
        }

        public Task Set<T>(string key, T value)
        {
            return BlobCache.LocalMachine.InsertObject(key, value).ToTask();
        }

        public Task RemoveAll()
        {
            BlobCache.ApplicationName = "Belvabex.ToolboxTouch.App";
            BlobCache.EnsureInitialized();

            return BlobCache.LocalMachine.InvalidateAll().ToTask();
        }
    }
}
