using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace sing_broadcast
{
    /// <summary>
    /// Process-wide message bus. A registration is keyed by recipient plus context, and the message
    /// type is checked only when sending.
    /// </summary>
    public class Messenger
    {
        private static readonly object CreationLock = new object();
        private static readonly ConcurrentDictionary<MessengerKey, object> Dictionary = new ConcurrentDictionary<MessengerKey, object>();
        private static Messenger _instance;

        public static Messenger Default
        {
            get
            {
                if (_instance == null)
                {
                    lock (CreationLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new Messenger();
                        }
                    }
                }
                return _instance;
            }
        }

        private Messenger()
        {
        }

        // Registers a recipient for a type. 
        public void Register<T>(object recipient, Action<T> action)
        {
            Register(recipient, action, null);
        }

        // Registers a recipient for a type. The action parameter will be executed when a corresponding 
        // message or a message with the null tag is sent even if the sender is not the recipient. 
        public void Register<T>(object recipient, Action<T> action, object context)
        {
            var key = new MessengerKey(recipient, context);
            // TryAdd keeps the first action for a recipient and context. A second registration
            // with the same pair, even for another message type, is ignored.
            Dictionary.TryAdd(key, action);
        }

        // Unregisters a messager recipient completely. After this method is executed, the recipieint will 
        // no longer receive any messages. 
        public void Unregister(object recipient)
        {
            Unregister(recipient, null);
        }

        // Unregisters a messager recipient for a given context. After this method is executed, the recipieint will 
        // no longer receive any messages with a corresponding context. 
        public void Unregister(object recipient, object context)
        {
            object action;
            var key = new MessengerKey(recipient, context);
            // Removes only the entry with exactly this context. Passing null does not remove
            // registrations made with a non-null context.
            Dictionary.TryRemove(key, out action);
        }

        // Sends a message to registed recipients. The message will reach all recipients that are 
        // registered for this message type using one of the Register methods. 
        public void Send<T>(T message)
        {
            Send(message, null);
        }

        // Sends a message to registed recipients. The message will reach all recipients that are 
        // registered for this message type using one of the Register methods, 
        // and that are registered with a null context or with the same context as the message.
        public void Send<T>(T message, object context)
        {
            IEnumerable<KeyValuePair<MessengerKey, object>> result;
            if (context == null)
            {
                // A null context reaches only registrations made with a null context, not every
                // registration.
                result = Dictionary.Where(r => r.Key.Context == null);
            }
            else
            {
                result = Dictionary.Where(r => r.Key.Context != null && r.Key.Context.Equals(context));
            }

            // Actions registered for other message types are filtered out here by their delegate
            // type.
            foreach (var action in result.Select(x => x.Value).OfType<Action<T>>())
            {
                action(message);
            }
        }

        protected class MessengerKey
        {
            #region DebuggerDisplay 

            public object Recipient { get; private set; }
            public object Context { get; private set; }

            #endregion DebuggerDisplay 


            public MessengerKey(object recipient, object context)
            {
                Recipient = recipient;
                Context = context;
            }


            protected bool Equals(MessengerKey other)
            {
                return object.Equals(Recipient, other.Recipient) && object.Equals(Context, other.Context);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != this.GetType()) return false;
                return Equals((MessengerKey)obj);
            }

            public override int GetHashCode()
            {
                // Combines both parts so keys that are equal under Equals hash the same. A key
                // with null recipient and null context hashes to 0.
                return ((this.Recipient != null ? this.Recipient.GetHashCode() : 0) * 397) ^ (this.Context != null ? this.Context.GetHashCode() : 0);
            }
        }

    }
}
