// Stand-in for Quasar.GameUtils: only the members Zombie Football calls (saved files on the user's isolated storage).
using System.Collections.Generic;
using System.IO.IsolatedStorage;

namespace Quasar.GameUtils.Storage
{
    /// <summary>
    /// Runs load and save operations on the user's isolated storage. While SaveEnabled is false,
    /// posted saves wait and run, in order, when it is set back to true.
    /// </summary>
    public class StorageManager
    {
        public delegate void GlobalIOOperation(IsolatedStorageFile container, object data);

        public enum IOType
        {
            Load,
            Save,
        }

        public enum IOPriority
        {
            Low,
            Normal,
            High,
        }

        private struct PendingOperation
        {
            public GlobalIOOperation Operation;
            public object Data;
        }

        private static StorageManager instance;

        private readonly List<PendingOperation> pending = new List<PendingOperation>();
        private bool saveEnabled = true;

        public static StorageManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new StorageManager();
                return instance;
            }
        }

        public bool SaveEnabled
        {
            get { return saveEnabled; }
            set
            {
                saveEnabled = value;
                if (!saveEnabled)
                    return;
                PendingOperation[] waiting = pending.ToArray();
                pending.Clear();
                foreach (PendingOperation p in waiting)
                    Run(p.Operation, p.Data);
            }
        }

        public void Post(GlobalIOOperation operation, object data, IOType type, IOPriority priority)
        {
            if (type == IOType.Save && !saveEnabled)
            {
                pending.Add(new PendingOperation { Operation = operation, Data = data });
                return;
            }
            Run(operation, data);
        }

        public void Exec(GlobalIOOperation operation, object data, IOType type)
        {
            Run(operation, data);
        }

        private static void Run(GlobalIOOperation operation, object data)
        {
            using (IsolatedStorageFile container = IsolatedStorageFile.GetUserStoreForDomain())
            {
                operation(container, data);
            }
        }
    }
}
