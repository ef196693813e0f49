/*
 * Keeps a process-wide list of MongoDB connection entries keyed by name and decides which server
 * each entry talks to. Register creates a ManagedConnection whose node list starts with the
 * configured host and adds any ReplicaSet hosts. GetConnection reuses the entry's open session or
 * asks ResolveReplicaConnection for one. That method picks a member address under a lock through
 * SelectMember, which queries the first reachable node for replica status and passes the reported
 * members to PickMember. It then reuses the session when it already points at that address, or
 * opens a replacement.
 */
using System;
using System.Data;

using EvdeFen.Sql;

namespace MongoDbProvider
{
  // Summary:
  //  Connection registration.
  //
  /**
   * This is a helper class for the MongoDB data provider.
   */
  internal sealed class ConnectionRegistry
  {

    /// <summary>
    /// Searched by name in FindConnection; Register keeps at most one entry per name.
    /// </summary>
    private ItemList<ManagedConnection> entries = new ItemList<ManagedConnection>();

    // Summary:
    //  Add a registry item.
    //
    /**
     * Add to the default registry.
     *
     * @param key The key.
     * @param connection The data connection.
     */
    public void Register(string key, IDataConnection connection)
    {
      // The existence check and the add happen under one lock, so two concurrent registrations of
      // the same key cannot both add an entry.
      lock (syncRoot) {
        // A key that is already present is left untouched, so the first connection registered
        // under a name supplies its settings and logger until Release removes that entry.
        if (FindConnection(key) != null) {
          return;
        }
        entries.Add(ManagedConnection.Create(key, connection));
      }
    }
    // Summary:
    //  Get a registry item.
    //
    /**
     * Get from the default registry.
     *
     * @param key The key.
     *
     * @return The server connection.
     */
    public ServerConnection GetConnection(string key)
    {
      // An existing session is returned as is, whatever read preference is configured; only when
      // none exists is the ReadPreference setting parsed and a member selected.
      ManagedConnection item = FindConnection(key);
      ServerConnection server;
      if (item.Session != null) {
        server = item.Session;
      } else {
        server = ResolveReplicaConnection(key, ParseReadPreference(item.Settings.ReadPreference));
      }
      return server;
    }

    /**
     * Get an active instance.
     *
     * @param key The key.
     * @param mode The read preference.
     *
     * @return The instance.
     */
    public ServerConnection ResolveReplicaConnection(string key, ReadPreferenceMode mode)
    {
      ManagedConnection item;
      ServerAddress address;
      // Lookup and member selection run under the lock; opening, closing and reusing the session
      // happen after it is released.
      lock (syncRoot) {
        item = FindConnection(key);
        address = SelectMember(item, mode);
      }

      // Active instance only.
      if (item.Session != null) {
        bool changed = false;
        // The session is reused only when both host and port match the selected member; for
        // example, a session on hostA:27017 is closed when the selection yields hostA:27018.
        if ( !StringUtil.AreEqual(item.Session.GetSettings().Server, address.Host) || item.Session.GetSettings().Port != address.Port) {
          changed = true;
        }
        if (changed) {
          item.Session.Close();
          item.Session = null;
        } else {
          // A matching session that was closed is reopened rather than rebuilt.
          if(!item.Session.IsOpen()) {
            item.Session.Open();
          }
          return item.Session;
        }
      }
      // The selected host and port are written into the settings before the new ServerConnection
      // is built from them, and the new connection becomes the entry's session.
      MongoConnectionSettings settings = item.Settings;
      settings.Server = address.Host;
      settings.Port = address.Port;

      ServerConnection server = new ServerConnection(item.GetDataConnection(), item.Logger, settings, key);
      server.Open();
      item.Session = server;
      return item.Session;
    }

    // Summary:
    //  Remove a registry item.
    //
    /**
     * Remove from the default registry.
     *
     * @param key The key.
     */
    public void Release(string key)
    {
      // An unknown key is a no-op; otherwise the entry leaves the list, its nodes are cleared and
      // its session is closed.
      var item = FindConnection(key);
      if (null == item) {
        return;
      }
      entries.Remove(item);
      item.Nodes.Clear();
      if (item.Session != null) {
        item.Session.Close();
      }
    }
    // Summary:
    //  Get a registry item.
    //
    /**
     * Get from the registry.
     *
     * @param key The key.
     *
     * @return The registry item
     */
    public ManagedConnection FindConnection(string key)
    {
      foreach (var item in entries) {
        if (StringUtil.AreEqual(item.Name, key)) {
          return item;
        }
      }
      return null;
    }

    private ServerAddress SelectMember(ManagedConnection item, ReadPreferenceMode mode)
    {
      ServerAddress selected = null;
      // Create always adds the configured host as node 0, so a count of one means no ReplicaSet
      // hosts were given, and that address is returned without querying any server.
      if (1 == item.Nodes.GetCount()) {  // Standalone.
        return new ServerAddress(item.Nodes.GetItem(0).Settings.Server, item.Nodes.GetItem(0).Settings.Port);
      }

      ChunkedReader reader = null;
      ServerConnection statusConnection = null;
      int index = 0;
      // Nodes are tried in order. The first one that opens, authenticates against the admin
      // database and yields a reader becomes the status connection, and index keeps its position;
      // a node that fails is logged, closed and skipped.
      for (index = 0; index < item.Nodes.GetCount(); index++) {
        var node = item.Nodes.GetItem(index);
        var candidate = new ServerConnection(item.GetDataConnection(), item.Logger, node.Settings, item.Name);
        try {
          candidate.Open();
          candidate.Authenticate(MessageBuilder.AdminDatabase);
          var request = new ReadRequest(MessageBuilder.AdminDatabase, MessageBuilder.CommandCollection, true);
          request.MaxRows = -1;
          request.HeaderBytes = MessageBuilder.BuildReplSetStatusCommand();
          var parser = EvdeFen.Sql.SqlParser.Parse("SELECT m._id, m.name, m.stateStr, FROM [$cmd.members] AS m JOIN [$cmd] AS b ON a.P_id = b._id");
          var mapping = FieldMapping.BuildMapping(parser.GetStatement());
          var tableReference = TableReference.ParseTableName(parser.GetStatement().GetTable());
          var factory = new MultiRootReaderFactory(candidate.GetSettings(), tableReference.NamespacePath, mapping.OwnColumns, mapping.JoinedColumns);
          reader = new ChunkedReader(candidate, request, factory);
          statusConnection = candidate;
          break;
        } catch (Exception ex) {
          candidate.Log(MessageResources.Format("Failed to get replica status from {0}:{1}, {2}.", candidate.GetSettings().Server, candidate.GetSettings().Port, StringUtil.GetMessage(ex)), 0);
          candidate.Close();
          continue;
        }
      }
      // When every node failed, the loop leaves index equal to the count, so it is reset to node 0
      // for the fallbacks below.
      if (index == item.Nodes.GetCount()) {
        index = 0;
      }

      // Checkup for replica set.
      if (null == reader) {
        // With no status reader, Primary falls back to the entry's own settings and every other
        // mode falls back to node 0.
        if (mode == ReadPreferenceMode.Primary) {
          return new ServerAddress(item.Settings.Server, item.Settings.Port);
        } else {
          return new ServerAddress(item.Nodes.GetItem(index).Settings.Server, item.Nodes.GetItem(index).Settings.Port);
        }
      }

      statusConnection.Log(MessageResources.Format("Get replica status from {0}:{1}.", statusConnection.GetSettings().Server, statusConnection.GetSettings().Port), 2);
    
      // Replica set member filtering.
      var members = new ItemList<ReplicaMemberStatus>();
      try{
        // Each row gives _id, name and stateStr; only members reported as Primary or Secondary are
        // kept, and a ResolverException while reading ends the loop with the members collected so
        // far.
        while (reader.Advance()) {
          object id = reader.GetFieldValue(0);
          String idText = id.ToString();
          String name = (String)reader.GetFieldValue(1);
          String state = (String)reader.GetFieldValue(2);
          statusConnection.Log(MessageResources.Format("Replica member status, _id '{0}', name '{1}', stateStr '{2}'.", idText, name, state), 2);
          if (StringUtil.AreEqual("Primary", state)) {
            members.Add(new ReplicaMemberStatus(idText, name, ReplicaMemberRole.Primary));
          } else if (StringUtil.AreEqual("Secondary", state)) {
            members.Add(new ReplicaMemberStatus(idText, name, ReplicaMemberRole.Secondary));
          }
        }
      } catch (ResolverException ex) {
        statusConnection.Log(StringUtil.GetMessage(ex), 0);
      }
      reader.ReleaseAll();
      // PickMember throws for Secondary when no secondary is listed. Otherwise a null result falls
      // back to the entry's settings for Primary, or to the node that answered the status query
      // for the other modes.
      selected = PickMember(members, mode);
      // Routing to the data node.
      if (null == selected) {
        MongoConnectionSettings fallback;
        if (mode == ReadPreferenceMode.Primary) {
          fallback = item.Settings;
        } else {
          fallback = item.Nodes.GetItem(index).Settings;
        }
        selected = new ServerAddress(fallback.Server, fallback.Port);
      } else {
        statusConnection.Log(MessageResources.Format("Replica selected member, {0}:{1}.", selected.Host, selected.Port), 2);
      }
      // The status connection serves only this query and is closed once the address is chosen.
      statusConnection.Close();
      return selected;
    }

    /// <summary>
    /// Primary takes only a primary, and Secondary takes only a secondary, throwing when none
    /// exists. PrimaryPreferred and Nearest try primary then secondary, and SecondaryPreferred
    /// tries secondary then primary. For members [A secondary, B primary], SecondaryPreferred
    /// returns A and Nearest returns B.
    /// </summary>
    private static ServerAddress PickMember(ItemList<ReplicaMemberStatus> members, ReadPreferenceMode mode)
    {
      ServerAddress selected = null;
      ReadPreferenceMode preference = mode;
      switch (preference) {
      case ReadPreferenceMode.Primary:
        selected = FindMemberByRole(members, ReplicaMemberRole.Primary);
        break;
      case ReadPreferenceMode.Secondary:
        selected = FindMemberByRole(members, ReplicaMemberRole.Secondary);
        if (null == selected) {
          throw new ResolverException("MongoDbDataContext", "No secondary members of the replica set could be found.");
        }
        break;
      case ReadPreferenceMode.PrimaryPreferred: 
      case ReadPreferenceMode.Nearest: 
        selected = FindMemberByRole(members, ReplicaMemberRole.Primary);
        if (null == selected) {
          selected = FindMemberByRole(members, ReplicaMemberRole.Secondary);
        }
        break;
      case ReadPreferenceMode.SecondaryPreferred:
        selected = FindMemberByRole(members, ReplicaMemberRole.Secondary);
        if (null == selected) {
          selected = FindMemberByRole(members, ReplicaMemberRole.Primary);
        }
        break;
      }
      return selected;
    }

    /// <summary>
    /// Takes the first member with the role in reply order and splits its name, expected as
    /// host:port, passing 27017 as the ToInt32 default; db2:27018 becomes host db2, port 27018.
    /// </summary>
    private static ServerAddress FindMemberByRole(ItemList<ReplicaMemberStatus> members, ReplicaMemberRole role)
    {
      ServerAddress selected = null;
      foreach (var member in members) {
        if (role == member.Role) {
          String[] parts = StringUtil.Split(member.Name, ":");
          selected = new ServerAddress(parts[0], StringUtil.ToInt32(parts[1], 27017));
          break;
        }
      }
      return selected;
    }

    /// <summary>
    /// Null or any text other than the five mode names yields Primary.
    /// </summary>
    private static ReadPreferenceMode ParseReadPreference(string value)
    {
      if (StringUtil.AreEqual("Primary", value)) {
        return ReadPreferenceMode.Primary;
      } else if (StringUtil.AreEqual("Secondary", value)) {
        return ReadPreferenceMode.Secondary;
      } else if (StringUtil.AreEqual("PrimaryPreferred", value)) {
        return ReadPreferenceMode.PrimaryPreferred;
      } else if (StringUtil.AreEqual("SecondaryPreferred", value)) {
        return ReadPreferenceMode.SecondaryPreferred;
      } else if (StringUtil.AreEqual("Nearest", value)) {
        return ReadPreferenceMode.Nearest;
      }
      return ReadPreferenceMode.Primary;
    }
    /// <summary>
    /// Lock object taken by Register and ResolveReplicaConnection.
    /// </summary>
    object syncRoot = new object();
  }

  internal sealed class ServerAddress
  {
    public readonly string Host;
    public readonly int Port;

    public ServerAddress (string host, int port) {
      this.Host = host;
      this.Port = port;
    }
  }
  internal sealed class ReplicaNode
  {
    public MongoConnectionSettings Settings;
  }

  // Summary:
  //  Registration item for the MongoDB data provider.
  //
  /**
   * This is a helper class for the MongoDB data provider.
   */
  internal sealed class ManagedConnection
  {
    public readonly String Name;
    public readonly MongoConnectionSettings Settings;
    public readonly ItemList<ReplicaNode>  Nodes = new ItemList<ReplicaNode>();
    /// <summary>
    /// Shared by GetConnection and ResolveReplicaConnection; set to null when the selected member
    /// differs from its address, then replaced by a newly opened connection.
    /// </summary>
    public ServerConnection Session;
    public ILogger    Logger = null;
  
    private IDataConnection dataConnection;

    private ManagedConnection (String name, IDataConnection connection) {
      this.Name = name;
      this.Settings = MongoConnectionSettings.FromConnection(connection);
      this.Logger = connection.GetLogger();
      this.dataConnection = connection;
    }

    /// <summary>
    /// Node 0 always holds the connection's own Server and Port. Each comma-separated ReplicaSet
    /// entry adds a node copied from the same connection settings, with host and port replaced. For
    /// a:27018,b the nodes are the configured host, a:27018 and b:27017; a port that fails to
    /// convert leaves 27017.
    /// </summary>
    internal static ManagedConnection Create (String name, IDataConnection connection) {
      ManagedConnection result = new ManagedConnection(name, connection);
      ReplicaNode primaryNode = new ReplicaNode();
      primaryNode.Settings = MongoConnectionSettings.FromConnection(connection);
      result.Nodes.Add(primaryNode);

      // The ReplicaSet takes precedence over the Host/Port.
      String replicaSet = connection.GetConnectionProperty("ReplicaSet");
      if (!StringUtil.IsEmpty(replicaSet)) {
        String[] hosts = StringUtil.Split(replicaSet, ",");
        foreach (var host in hosts) {
          String[] parts = StringUtil.Split(host, ":");
          int port = 27017;
          String server;
          if (parts.Length > 1) {
            server = parts[0];
            try {
              port = StringUtil.ToInt32(parts[1], 27017);
            } catch (Exception) {}
          } else if (parts.Length > 0)  {
            server = parts[0];
          } else {
            continue;
          }
          MongoConnectionSettings nodeSettings = MongoConnectionSettings.FromConnection(connection);
          nodeSettings.Server = server;
          nodeSettings.Port = port;
          ReplicaNode node = new ReplicaNode();
          node.Settings = nodeSettings;
          result.Nodes.Add(node);
        }
      }

      return result;
    }

    public IDataConnection GetDataConnection() {
      return this.dataConnection;
    }
  }

  // Summary:
  //  Represents an active member of a replica set.
  //
  /**
   * The instance represents an active member in a replica set.
   */
  internal sealed class ReplicaMemberStatus
  {
    public readonly String Id;
    public readonly String Name;
    public readonly ReplicaMemberRole Role;

    internal ReplicaMemberStatus (String id, String name, ReplicaMemberRole role) {
      this.Id = id;
      this.Name = name;
      this.Role = role;
    }
  }

  // Summary:
  //  Represents the FlattenArrays setting.
  //
  /**
   * The instance holds the array flattening depth per collection.
   */
  internal sealed class FlattenArraysSettings
  {
    public readonly Boolean FlattenArrays;
    public readonly ItemList<ArrayMapping> Mappings;

    /// <summary>
    /// An entry of the form collection=depth sets a depth for one collection, and a bare number
    /// sets the * entry, with 0 given as the ToInt32 default. For orders=2,3 the mappings are
    /// orders with 2 and * with 3; any exception is rethrown as an invalid FlattenArrays setting.
    /// </summary>
    public FlattenArraysSettings (Boolean flattenArrays, string setting) {
      this.FlattenArrays = flattenArrays;
      Mappings = new ItemList<ArrayMapping>();
      try{
        String[] entries = StringUtil.Split(setting, ",");
        foreach (var entry in entries) {
          String[] parts = StringUtil.Split(entry, "=");
          ArrayMapping mapping = new ArrayMapping();
          if (parts.Length > 1) {
            mapping.Collection = parts[0];
            mapping.Depth = StringUtil.ToInt32(parts[1], 0);
          } else if (parts.Length > 0) {
            mapping.Collection = "*";
            mapping.Depth = StringUtil.ToInt32(parts[0], 0);
          }
          Mappings.Add(mapping);
        }
      } catch (Exception ex) {
        throw MessageResources.CreateException(null, "Invalid Property Setting for {0}, {1}", "FlattenArrays", StringUtil.GetMessage(ex));
      }
    }

    /// <summary>
    /// Returns the first entry in list order that is * or equals the name exactly, so order
    /// matters. With orders=2,3, orders gets 2 and users gets 3, but with 3,orders=2 every
    /// collection gets 3; null is returned when nothing matches.
    /// </summary>
    public ArrayMapping FindMapping(string collection)
    {
      foreach (var mapping in Mappings) {
        if ("*".Equals(mapping.Collection)) {
          return mapping;
        }
        if (collection.Equals(mapping.Collection)) {
          return mapping;
        }
      }
      return null;
    }
  }

  internal sealed class ArrayMapping
  {
    public String Collection;
    public int Depth;
  }

  // Summary:
  //  Return the most frequent type code.
  //
  /**
   * Tracks how often each type code occurs.
   */
  internal sealed class ByteFrequencyModel
  {

    public readonly String Label = null;
    public readonly Boolean IsEnabled = false;
    public int Total = 0;
    public int[] Histogram = new int[256];
    public int[] Weights = new int[256];

    /// <summary>
    /// Result of the first GetChoice call; -1 means not yet computed.
    /// </summary>
    private int cachedChoice = -1;

    /**
     * Default constructor.
     */
    protected internal ByteFrequencyModel(string label, Boolean enabled)
    {
      this.Label = label;
      this.IsEnabled = enabled;
    }

    /**
     * Get the type code with highest usage.
     *
     * @return The type code.
     */
    public int GetChoice()
    {
      // Once cached, the choice is returned even if Histogram changes later.
      if (this.cachedChoice != -1) {
        return this.cachedChoice;
      }
      int best = FindMaxIndex(Histogram);
      int choice = ResolveChoice(Histogram, best);
      this.cachedChoice = choice;
      return choice;
    }
    /// <summary>
    /// Starts at index 2 and moves only on a strictly larger count, so all-zero counts return 2 and
    /// a tie keeps the current best. With counts[0]=5 and counts[7]=5, index 0 takes over and 7
    /// does not replace it, giving 0.
    /// </summary>
    private static int FindMaxIndex(int[] counts) {
      int best = 2;
      for (int i = 0; i < counts.Length; i++) {
        if (counts[i] > counts[best]) {
          best = i;
        }
      }
      return best;
    }
    /// <summary>
    /// For the listed candidate codes the choice comes from ReplyCodeResolver over the full counts;
    /// any other candidate is returned unchanged.
    /// </summary>
    private static int ResolveChoice(int[] counts, int candidate) {
      var choice = candidate;
      if (candidate == 1 || candidate == 5 || candidate == 8 || candidate == 9 || candidate == 10 || candidate == 16 || candidate == 18 || candidate == 19) {
        choice = new ReplyCodeResolver(counts, candidate).Resolve();
      }
      return choice;
    }
  }
}
