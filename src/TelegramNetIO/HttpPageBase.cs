/*
 * Provides base classes for HTTP modules that serve telegram data. HttpPageBase keeps a module
 * name and registers its abstract async request handler with an IBosMonWebServer under that name.
 * HttpTelegramPageBase adds static helpers that subclasses call while serving a channel. They
 * parse query-string options into a ChannelArguments object, decide when a keep-alive nop is due,
 * check a telegram against a filter list, and build lists of extension indexes. The telegram
 * extension manager is fetched lazily and cached in a static field that all pages share.
 */
using System;
using System.Net;
using System.Threading.Tasks;

using HttpServer;
using BosMon.Exceptions;
using System.Collections.Generic;
using BosMon.Data.Telegrams;
using System.Threading;
using BosMon.Utils;
using BosMon.Data;
using TelegramFilter.Filter;

namespace TelegramNetIO
{
	/// <summary>
	/// Holds one module's name, its optional absolute paths and the server it registered with. The
	/// isRegistered flag stops Register and Unregister from acting twice in a row.
	/// </summary>
	public abstract class HttpPageBase : IHttpModule
	{
		private string[] absolutePaths = null;
		private string moduleName;
		private bool isRegistered = false;
		private IBosMonWebServer webServer;
		private HttpServerPlugin webServerPlugin = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public HttpPageBase(string moduleName)
		{
			// The name is the key that Register and Unregister pass to the server, so an empty
			// name is refused here.
			if (string.IsNullOrEmpty(moduleName))
				throw new BosMonArgumentNullException();

			this.moduleName = moduleName;
		}

		/// <summary>
		/// Abstract HTTP request handler. Must be inherited.
		/// </summary>
		public abstract Task<HttpStatusCode?> HttpRequestEventHandlerAsync(IBosMonHttpListenerContext context, CancellationToken ct);


		#region IHttpModule implementation
		/// <summary>
		/// Stays null until a subclass assigns paths through the protected setter.
		/// </summary>
		public virtual string[] AbsoulutePaths
		{
			get { return absolutePaths; }
			protected set
			{
				absolutePaths = value;
			}
		}

		public virtual string ModuleName
		{
			get { return moduleName; }
		}

		public bool IsRegistered
		{
			get {return isRegistered;}
		}

		/// <summary>
		/// A call while already registered is ignored and keeps the first server. The subclass's
		/// handler is wrapped in a delegate, so the server routes requests for moduleName to
		/// HttpRequestEventHandlerAsync.
		/// </summary>
		public virtual void Register(IBosMonWebServer webServer)
		{
			if (!this.isRegistered)
			{
				this.webServer = webServer;
				this.webServer.RegisterHttpHandler(moduleName, new BosMonHttpRequestEventHandlerAsync(HttpRequestEventHandlerAsync));
				this.isRegistered = true;
			}
		}

		/// <summary>
		/// Uses the server stored by Register, so it does nothing unless Register ran first.
		/// </summary>
		public virtual void Unregister()
		{
			if (this.isRegistered)
			{
				this.webServer.UnregisterHttpHandler(moduleName);
				this.isRegistered = false;
			}
		}
		#endregion

		/// <summary>
		/// Fetches the plugin singleton on first use and caches it per page instance.
		/// </summary>
		protected HttpServerPlugin GetHttpServer()
		{
			if (this.webServerPlugin == null)
				this.webServerPlugin = HttpServerPlugin.GetInstance();

			return this.webServerPlugin;
		}
	}

	/// <summary>
	/// Base class for all web pages that handles telegrams
	/// </summary>
	public abstract class HttpTelegramPageBase : HttpPageBase
	{
#region Private members
		private static ITelegramExtensionManager fieldTelegramExtLoader;
#endregion

		static HttpTelegramPageBase()
		{
		}

		protected HttpTelegramPageBase(string moduleName) : base(moduleName)
		{
		}

		#region Private methods

		/// <summary>
		/// Returns the cached manager. While GetInstance still yields null, every call tries again
		/// and throws.
		/// </summary>
		private static ITelegramExtensionManager GetTelegramExtensionManager()
		{
			if (fieldTelegramExtLoader != null)
				return fieldTelegramExtLoader;

			fieldTelegramExtLoader = TelegramExtensionManager.GetInstance();

			if (fieldTelegramExtLoader != null)
				return fieldTelegramExtLoader;

			throw new BosMonInternalException("Telegram extension loader not initialized");
		}
		#endregion

		/// <summary>
		/// Since, Num and Timeout stay -1 unless the query sets them. Since holds DateTime ticks
		/// and Timeout holds milliseconds. Extensions stays null until parsing adds to it.
		/// </summary>
		public class ChannelArguments
		{
			public long Since = -1;
			public int Num = -1;
			public int Timeout = -1;
			public bool Loop;
			public bool SendRepeatitions;
			public FilterList FilterList;
			public bool NumericTags;
			public List<int> Extensions;

			public ChannelArguments()
			{}

			public ChannelArguments(long since, int num, int timeout, bool loop, bool sendRepeatition, bool numericTags)
			{
				this.Since = since;
				this.Num = num;
				this.Timeout = timeout;
				this.Loop = loop;
				this.SendRepeatitions = sendRepeatition;
				this.NumericTags = numericTags;
			}
		}

		/// <summary>
		/// lastNop and now are ticks, and Timeout is converted at 10,000 ticks per millisecond. For
		/// example, Timeout 60000 gives 600,000,000 ticks (60 s), so a nop is due once more than
		/// that has passed since lastNop.
		/// </summary>
		static public bool ShouldISendNop(ChannelArguments arguments, long lastNop, long now)
		{
			if (lastNop + arguments.Timeout * 10000L < now)
				return true;

			return false;
		}

		/// <summary>
		/// Without a filter list, every telegram is sent. With one, only the default MATCH value,
		/// ACCEPTED and value 17 let it through, and every other result suppresses it.
		/// </summary>
		static public bool ShouldISendTelegram(ITelegram telegram, FilterList filterList)
		{
			if (filterList != null)
			{
				switch (filterList.Matching(telegram))
				{
					case default(FilterList.MATCH):
					case FilterList.MATCH.ACCEPTED:
					case (FilterList.MATCH)17:
					break;

					default:
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Keeps each index from 0 to ExtCount-1 that is absent from withoutIdx. For example,
		/// ExtCount 4 and withoutIdx {1,3} give {0,2}, and out-of-range entries have no effect.
		/// </summary>
		static public int[] GetExtensionIdxsWithout(int[] withoutIdx)
		{
			var listOfIdxs = new List<int>(TelegramExtensionManager.ExtCount - withoutIdx.Length);

			for (int i = 0; i < TelegramExtensionManager.ExtCount; i ++)
			{
				if (Array.IndexOf(withoutIdx, i) < 0)
					listOfIdxs.Add(i);
			}

			return listOfIdxs.ToArray();
		}

		/// <summary>
		/// If idx is at least ExtCount, all indexes are returned. Otherwise j steps back at idx so
		/// the later indexes close the gap. Trace with ExtCount 4, idx 1: i0 writes [0]=0, i1
		/// writes nothing, i2 writes [1]=2, i3 writes [2]=3, giving {0,2,3}.
		/// </summary>
		static public int[] GetExtensionIdxsWithout(int idx)
		{
			int[] extensionsToSend;
			if (idx >= TelegramExtensionManager.ExtCount)
			{
				extensionsToSend = new int[TelegramExtensionManager.ExtCount];

				for (int i = 0; i < extensionsToSend.Length; i ++)
					extensionsToSend[i] = i;
			}
			else
			{
				extensionsToSend = new int[TelegramExtensionManager.ExtCount - 1];

				int j = 0;
				for (int i = 0; i < TelegramExtensionManager.ExtCount; i ++)
				{
					if (i == idx)
						j --;
					else
						extensionsToSend[j] = i;
					j ++;
				}
			}

			return extensionsToSend;
		}

		/// <summary>
		/// Fills arguments from the query string and returns false on the first invalid option.
		/// Fields set before that return keep their values.
		/// </summary>
		static public bool TryParseChannelArguments(IBosMonHttpListenerContext context, ChannelArguments arguments, ICollection<int> defaultExtensions)
		{
			string tmp;
			// Giving both 'since' and 'num' is rejected.
			if (context.Request.QueryString["since"] != null && context.Request.QueryString["num"] != null)
			{
				//only 'since' or 'num' can be given params - not both
				return false;
			}

			if ((tmp = context.Request.QueryString["since"]) != null)
			{
				long msec;
				//time is in milliseconds since 1.1.1970
				if (!long.TryParse(tmp, out msec) || msec < 0)
					return false;

				// The Unix millisecond value is stored as DateTime ticks. A negative or unparsable
				// value fails the whole parse.
				arguments.Since = Misc.ConvertFromUnixTimestampMilli(msec, false).Ticks;
			}
			else if ((tmp = context.Request.QueryString["num"]) != null)
			{
				int num;
				if ((!int.TryParse(tmp, out num)))
					return false;

				arguments.Num = num;
			}


			// Any value other than "true" or "1" sets the flag to false rather than leaving it
			// unchanged.
			if ((tmp = context.Request.QueryString["loop"]) != null)
				arguments.Loop = ((tmp == "true") || (tmp == "1"));
			if ((tmp = context.Request.QueryString["sendReps"]) != null)
				arguments.SendRepeatitions = ((tmp == "true") || (tmp == "1"));
			// An unknown format value is ignored, but Extensions is still created as an empty
			// list.
			if ((tmp = context.Request.QueryString["format"]) != null)
			{
				if (arguments.Extensions == null)
					arguments.Extensions = new List<int>();

				if ((tmp == "textline") || (tmp == "textl"))
					arguments.Extensions.Add(AddTelegramDescriptions.AddTelegramDescriptionsPlugin.TelegramShortDescriptionIndex);
				else if ((tmp == "textlines") || (tmp == "texts"))
					arguments.Extensions.Add(AddTelegramDescriptions.AddTelegramDescriptionsPlugin.TelegramDescriptionIndex);
			}

			// Names are comma separated, and unknown names and repeats are skipped.
			// defaultExtensions are merged only when this parameter is absent.
			if ((tmp = context.Request.QueryString["addExtensions"]) != null)
			{
				if (arguments.Extensions == null)
					arguments.Extensions = new List<int>();

				foreach (string extensionName in tmp.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries))
				{
					int index;
					if (GetTelegramExtensionManager().TryGetExtIndex(extensionName, out index) && (!arguments.Extensions.Contains(index)))
						arguments.Extensions.Add(index);
				}
			}
			else if (defaultExtensions != null)
			{
				if (arguments.Extensions == null)
					arguments.Extensions = new List<int>();

				foreach (int index in defaultExtensions)
				{
					if (arguments.Extensions.IndexOf(index) < 0)
						arguments.Extensions.Add(index);
				}
			}

			if ((tmp = context.Request.QueryString["timeout"]) != null)
			{
				int t;
				// The value is clamped to 60000..1200000 ms. For example, 30000 becomes 60000 and
				// 5000000 becomes 1200000, while a negative value fails.
				if ((!int.TryParse(tmp, out t)) || (t < 0))
					return false;

				//timeout is clamped to [1min..20min]
				if (t < 60000)
					arguments.Timeout = 60000;
				else if (t > 1200000)
					arguments.Timeout = 1200000;
				else
					arguments.Timeout = t;
			}

			if ((tmp = context.Request.QueryString["filelineformat"]) != null)
				arguments.NumericTags = (tmp == "numeric");

			// A request that ends up with both the long and the short description extensions is
			// rejected. One example is format=textl together with the long description named in
			// addExtensions.
			if ((arguments.Extensions != null) && (arguments.Extensions.Contains(AddTelegramDescriptions.AddTelegramDescriptionsPlugin.TelegramDescriptionIndex)
												&& arguments.Extensions.Contains(AddTelegramDescriptions.AddTelegramDescriptionsPlugin.TelegramShortDescriptionIndex)))
			{
				return false;
			}

			return true;
		}
	}
}
