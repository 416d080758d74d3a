/*
 * Implements an in-process message bus. Messenger.Default is one lazily created instance; Send
 * hands every message to every registered handler, and each handler checks the message type itself
 * and reaches its observer only through a weak reference. Providers for request/reply calls sit in
 * a set whose comparer treats targets as equal when their generic interface arguments match in
 * order, so each type signature has at most one provider. Messages derive from MessageBase, which
 * records the sender.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace BrivoLin.Message
{
    /// <summary>
    /// T appears only in the type, so an observer registered for one view-model type never receives
    /// the message for another.
    /// </summary>
    public class InUseStateMessage<T> : MessageBase where T : BrivoLin.ViewModels.VMBase
    {
        public InUseStateMessage(Object s, bool inUse) : base(s)
        {
            this.InUseState = inUse;
        }

        public bool InUseState { get; private set; }
    }

    public class MessageBase
    {
        public MessageBase(Object s)
        {
            this.Sender = s;
        }

        public object Sender { get; private set; }
    }

    public class Messenger
    {
        private readonly MessageTargetComparer comparer = new MessageTargetComparer();

        private static Messenger defaultMessenger;

        readonly HashSet<IMessageTarget> providers;
        /// <summary>
        /// Keys are new WeakReference objects compared by reference, so registering an observer
        /// twice makes two entries and delivers each message twice.
        /// </summary>
        private readonly Dictionary<WeakReference, Action<object>> actions;

        private Messenger()
        {
            providers = new HashSet<IMessageTarget>(this.comparer);
            actions = new Dictionary<WeakReference, Action<object>>();
        }

        public static Messenger Default
        {
            get
            {
                if (defaultMessenger == null)
                    defaultMessenger = new Messenger();

                return defaultMessenger;
            }
        }

        public void Send<TMsg>(TMsg message) where TMsg : MessageBase
        {
            // Copying to a list first lets a handler register or unregister during dispatch
            // without changing the dictionary being enumerated.
            actions.Values.ToList().ForEach(act => act(message));
        }

        public void Register<TMsg>(IObserver<TMsg> observer) where TMsg : MessageBase
        {
            var wr = new WeakReference(observer);

            // The lambda captures only the weak reference, so the registration does not keep the
            // observer alive; a collected observer is skipped.
            actions.Add(wr, new Action<object>(msg =>
            {
                var castedMsg = msg as TMsg;

                if (castedMsg == null)
                    return;

                if (wr.IsAlive)
                    (wr.Target as IObserver<TMsg>).HandleMessage(castedMsg);
            }));
        }

        public void Register<TMsg>(object observer, Action<TMsg> act) where TMsg : MessageBase
        {
            var wr = new WeakReference(observer);

            // Only the observer is weak: act is held strongly, so whatever it captures lives as
            // long as the entry.
            actions.Add(wr, new Action<object>(msg =>
            {
                if (!wr.IsAlive || !(msg is TMsg))
                    return;

                act((TMsg)msg);

            }));
        }

        public void Register<TOut, TIn>(IProvider<TOut, TIn> provider, bool overWrite = false)
        {
            if (providers.Contains(provider))
                if (overWrite)
                    providers.Remove(provider);
                else
                    throw new InvalidOperationException("Cannot register similar provider twice");

            providers.Add(provider);
        }

        public void UnRegister(object observer)
        {
            // This groups as (wr == null || wr.IsAlive) ? ... : true, so entries whose target has
            // been collected are removed along with the observer's own.
            var toDelete = actions.Keys.Where(wr => wr == null || wr.IsAlive ? wr.Target == observer : true);

            if (toDelete == null)
                return;

            toDelete.ToList().ForEach(key => actions.Remove(key));
        }

        public void UnRegister<T>() where T : IMessageTarget
        {
            // Matches the exact runtime type only, so observers of a derived type stay registered.
            var toDelete = actions.Keys.Where(wr => wr == null || wr.IsAlive ? wr.Target.GetType() == typeof(T) : true);

            if (toDelete == null)
                return;

            toDelete.ToList().ForEach(key => actions.Remove(key));
        }

        public void UnRegister<TOut, TIn>(IProvider<TOut, TIn> provider)
        {
            if (providers.Contains(provider))
                providers.Remove(provider);
        }

        public bool TryRequest<TOut, TIn>(TIn inData, out TOut outData)
        {
            outData = default(TOut);

            // Takes the first provider whose generic arguments are exactly [TOut, TIn]; if it does
            // not implement IProvider<TOut, TIn>, the cast gives null and the result is false,
            // with outData at its default.
            var provider = providers
                .Cast<IMessageTarget>()
                .Where(target => this.comparer.EqualsWithTypes(target, new[] { typeof(TOut), typeof(TIn) }))
                .FirstOrDefault() as IProvider<TOut, TIn>;

            if (provider != null)
            {
                outData = provider.Provide(inData);
                return true;
            }

            return false;
        }
    }

    public class GenericMessage<T> : MessageBase
    {
        public GenericMessage(Object s, T content) : base(s)
        {
            this.Content = content;
        }

        public T Content { get; private set; }
    }

    public class MessageTargetComparer : IEqualityComparer<IMessageTarget>
    {
        public bool Equals(IMessageTarget x, IMessageTarget y)
        {
            var types = GenericArgumentsOf(y);
            return EqualsWithTypes(x, types);
        }

        public int GetHashCode(IMessageTarget obj)
        {
            if (obj == null)
                return 0;

            var list = GenericArgumentsOf(obj);
            
            if (list == null)
                return 0;

            // Sums the argument hash codes, so the same types in a different order give the same
            // hash; Equals still checks the order. The sum wraps around instead of overflowing.
            return list.Aggregate(0, (sum, g) => unchecked(sum + g.GetHashCode()));
        }

        public bool EqualsWithTypes(IMessageTarget x, Type[] types)
        {
            if (x == null || types == null)
                return false;

            var list = GenericArgumentsOf(x);

            if (list == null || list.Count() != types.Count())
                return false;

            return types.SequenceEqual(list);
        }

        /// <summary>
        /// For IProvider&lt;string, int&gt; as the only generic interface this yields [string,
        /// int]; any other generic interface adds arguments and stops a two-type match.
        /// </summary>
        private static Type[] GenericArgumentsOf(IMessageTarget x)
        {
            var lst = new List<Type>();

            foreach (var type in x.GetType().GetInterfaces())
                if (type.IsGenericType)
                    lst.AddRange(type.GetGenericArguments());

            return lst.ToArray();
        }
    }
}
