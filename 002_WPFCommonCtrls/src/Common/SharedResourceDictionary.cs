/*
 * Caches loaded resource dictionaries in a static map keyed by source URI, so each source is
 * loaded only once and later instances reuse it. Each time Source is set, SyncColorStyleEvent is
 * raised with the dictionary that holds the resources.
 */
namespace WPFCommonCtrls.Common

{
    using System;

    using System.Windows;

    using System.Collections.Generic;




    public class SharedResourceDictionary : ResourceDictionary

    {

        public static Dictionary<Uri, ResourceDictionary> _sharedDictionaries = new Dictionary<Uri, ResourceDictionary>();

        public static event SyncColorStyle SyncColorStyleEvent;

        public delegate void SyncColorStyle(ResourceDictionary Res);



        /// <summary>

        /// Gets and sets the source.

        /// </summary>

        private Uri _sourceUri;

        public new Uri Source

        {

            get

            {

                return _sourceUri;

            }

            set

            {

                _sourceUri = value;

                // On a first load, base.Source parses the URI and this instance is cached. On a
                // repeat, the cached dictionary is merged in rather than loaded again.
                if (!_sharedDictionaries.ContainsKey(value))

                {

                    base.Source = value;



                    // Ensure styles are kept up to date when new resource dictionaries are available

                    if (SyncColorStyleEvent != null)

                        SyncColorStyleEvent(this);

                    _sharedDictionaries.Add(value, this);

                }

                else

                {

                    if (SyncColorStyleEvent != null)

                        SyncColorStyleEvent(_sharedDictionaries[value]);

                    MergedDictionaries.Add(_sharedDictionaries[value]);

                }

            }

        }

    }



}
