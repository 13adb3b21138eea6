/*
 * Stand-in for FormsToolkit's MessagingService: named publish and subscribe. A name can have
 * several subscribers; Unsubscribe(name) ends every subscription under that name, whatever its
 * argument type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FormsToolkit
{
	public interface IMessagingService
	{
		void Subscribe(string message, Action<IMessagingService> callback);
		void Subscribe<TArgs>(string message, Action<IMessagingService, TArgs> callback);
		void Unsubscribe(string message);
		void Unsubscribe<TArgs>(string message);
		void SendMessage(string message);
		void SendMessage<TArgs>(string message, TArgs args);
	}

	public class MessagingService : IMessagingService
	{
		static MessagingService current;
		public static IMessagingService Current => current ?? (current = new MessagingService());

		// Each subscription keeps the type of its argument, or null when it takes none.
		readonly List<(string Name, Type ArgsType, Delegate Callback)> subscriptions = new List<(string, Type, Delegate)>();

		public void Subscribe(string message, Action<IMessagingService> callback) => Add(message, null, callback);

		public void Subscribe<TArgs>(string message, Action<IMessagingService, TArgs> callback) => Add(message, typeof(TArgs), callback);

		void Add(string message, Type argsType, Delegate callback)
		{
			lock (subscriptions)
				subscriptions.Add((message, argsType, callback));
		}

		public void Unsubscribe(string message)
		{
			lock (subscriptions)
				subscriptions.RemoveAll(s => s.Name == message);
		}

		public void Unsubscribe<TArgs>(string message)
		{
			lock (subscriptions)
				subscriptions.RemoveAll(s => s.Name == message && s.ArgsType == typeof(TArgs));
		}

		public void SendMessage(string message)
		{
			foreach (var s in Matching(message, null))
				((Action<IMessagingService>)s)(this);
		}

		public void SendMessage<TArgs>(string message, TArgs args)
		{
			foreach (var s in Matching(message, typeof(TArgs)))
				((Action<IMessagingService, TArgs>)s)(this, args);
		}

		// A copy, so that a callback may subscribe or unsubscribe while the message is delivered.
		List<Delegate> Matching(string message, Type argsType)
		{
			lock (subscriptions)
				return subscriptions.Where(s => s.Name == message && s.ArgsType == argsType).Select(s => s.Callback).ToList();
		}
	}

	public class MessagingServiceAlert
	{
		public string Title { get; set; }
		public string Message { get; set; }
		public string Cancel { get; set; }
		public Action OnCompleted { get; set; }
	}

	public class MessagingServiceQuestion
	{
		public string Title { get; set; }
		public string Question { get; set; }
		public string Positive { get; set; }
		public string Negative { get; set; }
		public Action<bool> OnCompleted { get; set; }
	}

	public class MessagingServiceChoice
	{
		public string Title { get; set; }
		public string Cancel { get; set; }
		public string Destruction { get; set; }
		public string[] Items { get; set; }
		public Action<string> OnCompleted { get; set; }
	}
}
