/*
 * Serves a GET listing of configured source labels as XML or JSON, with the format chosen by the
 * request path suffix. HandleGet drops sources the user may not access when authentication is on,
 * wraps each remaining label in a ListingItem and passes the list to the writer inside an
 * ItemCollectionInfo. The writer calls back into this page's GetSerializedData, which writes the
 * items under FilesystemSources, and each ListingItem then writes its own name. The whole document
 * is built in memory before the response is sent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using HttpServer;
using HttpPages.Handlers;
using BosMon.Data.Serialization;
using BosMon.Exceptions;

internal sealed class ListingApiPage : ApiPage, IBosMonSerializable
{
	private readonly AppContext m_AppContext;
	
	public ListingApiPage(AppContext _appContext)
	{
		if(_appContext == null)
			throw new BosMonArgumentNullException();
		
		m_AppContext = _appContext;
	}
	
	public override async Task<HttpStatusCode?> HandleGet(IBosMonHttpListenerContext _context, CancellationToken _cancellationToken)
	{
		Unosquare.Net.HttpListenerRequest request = _context.Request;
		StringBuilder strbld = new StringBuilder();
		string content_type;
		IBosMonSerializationWriter sw;
		
		// The suffix of the requested path picks the format. Any other suffix yields 500 before
		// anything is written to the response.
		if(request.Url.AbsolutePath.EndsWith(".api", StringComparison.InvariantCulture))
		{
			content_type = "text/xml";                
			sw = new BosMonXmlSerializationWriter(BosMonXmlSerializationWriter.EMPTY_ELEMENT_OPTIONS.CLOSE_IN_TAG);
			// The XML declaration goes into the buffer first, so the serializer's output follows
			// it.
			strbld.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
		}
		else if(request.Url.AbsolutePath.EndsWith(".json", StringComparison.InvariantCulture))
		{
			content_type = "application/json";
			sw = new BosMonJsonSerializationWriter(false, 0);
		}
		else
			return HttpStatusCode.InternalServerError;

		// Capacity is sized for every source; filtering can leave fewer entries, and none at all
		// still yields an empty listing.
		var filesystemSourcesSerializable = new List<IBosMonSerializable>(m_AppContext.GetSettings().GetSources().Length);
		foreach(SourceConfiguration source in m_AppContext.GetSettings().GetSources())
		{
			// With authentication on, a source is listed only if the user is granted the path
			// lib/storage/<label>.api; with it off, every source is listed.
			if (HttpServerPlugin.GetInstance().IsAuthenticationEnabled
			    && BosMon.UserManagement.AccessManager.GetInstance().CheckPath(
				    _context.Username, "lib/storage/" + source.GetLabel() + ".api") != BosMon.UserManagement.AccessResult.Granted)
				continue;
			
			filesystemSourcesSerializable.Add(new ListingItem(source.GetLabel()));
		}
        
		((IBosMonSerializer)sw).Serialize(this, GetSerializedObjectName(null), strbld, new ItemCollectionInfo(filesystemSourcesSerializable));
		
		// The response is written only after serialization has finished, so a failure while
		// serializing sends no partial body.
		await _context.RespondAsync(strbld.ToString(), content_type, _cancellationToken).ConfigureAwait(false);
		
		return HttpStatusCode.OK;
	}
	
	private sealed class ListingItem : IBosMonSerializable
	{
		public readonly string ItemName;
		
		public ListingItem(string _itemName)
		{
			ItemName = _itemName;
		}
		
		public void GetSerializedData(IBosMonSerializationWriter _serializationWriter, IBosMonSerializationAdditionalInfo _serializationInfo)
		{
	        // Each item is one FilesystemSource element holding a single FilesystemSourceName
	        // value.
	        _serializationWriter.Begin();
	        _serializationWriter.Write("FilesystemSourceName", ItemName);
	        _serializationWriter.End();
		}
		
		public string GetSerializedObjectName(IBosMonSerializationAdditionalInfo _serializationInfo)
		{
			return "FilesystemSource";
		}
	}
	
	private sealed class ItemCollectionInfo : IBosMonSerializationAdditionalInfo
	{
		private readonly ICollection<IBosMonSerializable> m_Items;
		
		public ItemCollectionInfo(ICollection<IBosMonSerializable> _items)
		{
			m_Items = _items;
		}
		
		public bool Numeric
		{
			get { return false; }
		}

		public ICollection<IBosMonSerializable> GetItems()
		{
			return m_Items;
		}
	}

	/// <summary>
	/// IBosMonSerializable implementation
	/// </summary>
	public void GetSerializedData(IBosMonSerializationWriter _serializationWriter,
		IBosMonSerializationAdditionalInfo _serializationInfo)
	{
		// The items come from the info object built in HandleGet, not from fields of this page, so
		// one instance can serve concurrent requests.
		ItemCollectionInfo dataBundle = _serializationInfo as ItemCollectionInfo;
        
		_serializationWriter.Begin();
		_serializationWriter.Write("FilesystemSources", dataBundle.GetItems(), _serializationInfo);
		_serializationWriter.End();
	}
	
	public string GetSerializedObjectName(IBosMonSerializationAdditionalInfo _serializationInfo)
	{
		return String.Empty;
	}
}
