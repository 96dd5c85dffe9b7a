/*
 * Exposes the inspector-assigned RemoteDataProvider that PersistentDataSynchronizer reads as
 * Current.
 */
using UnityEngine;

namespace Core
{
    public class RemoteDataProviders : Singleton<RemoteDataProviders>
    {
        [SerializeField]
        RemoteDataProvider current;
        public RemoteDataProvider Current { get { return current; } }
    }
}
