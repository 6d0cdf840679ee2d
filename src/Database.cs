using System;
using System.Collections.Generic;
using System.Linq;
using BusSimulator.Backend.Client.Account;
using BusSimulator.Core;
using BusSimulator.Shop;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// The game's tables: buses, cities and the roads between them, fares, fuels, transactions,
/// external links, accessories and ad settings, loaded from Resources/Database. The static members
/// read the database that was loaded last.
/// </summary>
public class Database : ScriptableObject
{
    public enum ShopCatalogResult
    {
        Success,
        Empty
    }

    /// <summary>
    /// A road of the world map between two neighbouring cities, with the route sections that lie
    /// between them in order from the first city to the second.
    /// </summary>
    [Serializable]
    public class Road
    {
        public string from;
        public string to;
        public float distance;
        public string[] sections;
    }

    /// <summary>
    /// The city graph: each city with the distance to each neighbouring city.
    /// </summary>
    public class Graph
    {
        readonly Dictionary<string, Dictionary<string, float>> vertices = new Dictionary<string, Dictionary<string, float>>();

        public void add_edge(string a, string b, float distance)
        {
            add_vertex(a)[b] = distance;
            add_vertex(b)[a] = distance;
        }

        Dictionary<string, float> add_vertex(string name)
        {
            Dictionary<string, float> edges;
            if (!vertices.TryGetValue(name, out edges))
            {
                edges = new Dictionary<string, float>();
                vertices.Add(name, edges);
            }
            return edges;
        }

        /// <summary>
        /// The shortest way from start to finish (Dijkstra), destination first: finish, the
        /// cities between, start. Empty when no road joins them.
        /// </summary>
        public List<string> shortest_path(string start, string finish)
        {
            List<string> path = new List<string>();
            if (!vertices.ContainsKey(start) || !vertices.ContainsKey(finish))
            {
                return path;
            }

            Dictionary<string, float> distances = new Dictionary<string, float>();
            Dictionary<string, string> previous = new Dictionary<string, string>();
            List<string> nodes = new List<string>();

            foreach (string vertex in vertices.Keys)
            {
                distances[vertex] = vertex == start ? 0 : float.MaxValue;
                nodes.Add(vertex);
            }

            while (nodes.Count > 0)
            {
                string smallest = nodes[0];
                foreach (string node in nodes)
                {
                    if (distances[node] < distances[smallest])
                    {
                        smallest = node;
                    }
                }
                nodes.Remove(smallest);

                if (distances[smallest] == float.MaxValue)
                {
                    break;
                }

                if (smallest == finish)
                {
                    while (smallest != start)
                    {
                        path.Add(smallest);
                        smallest = previous[smallest];
                    }
                    path.Add(start);
                    break;
                }

                foreach (KeyValuePair<string, float> neighbour in vertices[smallest])
                {
                    float alt = distances[smallest] + neighbour.Value;
                    if (alt < distances[neighbour.Key])
                    {
                        distances[neighbour.Key] = alt;
                        previous[neighbour.Key] = smallest;
                    }
                }
            }

            return path;
        }
    }

    /// <summary>
    /// A fare taken with the bonus is multiplied by this.
    /// </summary>
    public static int bonusMultiplier = 2;

    static Database current;

    public Bus[] buses;
    public City[] cities;
    public Road[] roads;
    public Fare[] fares;
    public Fuel[] fuels;
    public Transaction[] transactions;
    public ExternalLink[] externalLinks;
    public AccessoryList accessoryList;
    public AdSetting adSetting;
    public string catalogVersion;
    public string storeId;

    /// <summary>
    /// Built from roads by SetWorldMap.
    /// </summary>
    public Graph worldMap;

    List<ShopBusModel> busModels = new List<ShopBusModel>();

    void OnEnable()
    {
        current = this;
    }

    public static Bus[] GetAllBus()
    {
        return current.buses;
    }

    public static Bus GetBus(string id)
    {
        return current.buses.FirstOrDefault(b => b.id == id);
    }

    public static City GetCity(string name)
    {
        return current.cities.FirstOrDefault(c => c.name == name);
    }

    public static ExternalLink GetExternalLink(string name)
    {
        return current.externalLinks.FirstOrDefault(l => l.Name == name);
    }

    public static Transaction GetTransactionData(string name)
    {
        return current.transactions.FirstOrDefault(t => t.Name == name);
    }

    public static Fuel GetFuel(string id)
    {
        return current.fuels.FirstOrDefault(f => f.id == id);
    }

    /// <summary>
    /// The price of a price id; 0 for an unknown one.
    /// </summary>
    public static int GetAccessoryPrice(string priceID)
    {
        AccessoryList.AccessoryPrice.Price price = current.accessoryList.accessoryPrice.prices.FirstOrDefault(p => p.priceID == priceID);
        return price != null ? price.price : 0;
    }

    public void SetWorldMap()
    {
        worldMap = new Graph();
        foreach (Road road in roads)
        {
            worldMap.add_edge(road.from, road.to, road.distance);
        }
    }

    /// <summary>
    /// The fare of one passenger from route[index] to route[0], the sum of the fares between each
    /// two cities that follow each other. route is destination first, as shortest_path gives it.
    /// Two cities without a fare add nothing.
    /// </summary>
    public int GetAccumulatedFare(string[] route, int index)
    {
        int total = 0;
        for (int i = index; i > 0; i--)
        {
            string from = route[i];
            string to = route[i - 1];
            Fare fare = fares.FirstOrDefault(f => (f.sourceCity == from && f.destinationCity == to) || (f.sourceCity == to && f.destinationCity == from));
            if (fare != null)
            {
                total += fare.price;
            }
        }
        return total;
    }

    /// <summary>
    /// Stores the JSON text under key in plain PlayerPrefs.
    /// </summary>
    public void SetJsonToPlayerPrefs(string key, string json)
    {
        PlayerPrefs.SetString(key, json);
    }

    /// <summary>
    /// Loads the catalog, then the store, through the back end. The store's buses become the shop
    /// models that GetBusModel returns; onComplete runs after them, once the whole shop is loaded.
    /// </summary>
    public void LoadShop(Action onComplete,
        Action<ShopCatalogResult, List<CatalogItem>> onCatalogComplete, Action<string> onCatalogError,
        Action<List<StoreItem>> onStoreComplete, Action<string> onStoreError)
    {
        EventManager.TriggerEvent(new BackendEvent.LoadCatalogItems(catalogVersion, delegate (List<CatalogItem> catalogItems)
        {
            if (onCatalogComplete != null)
            {
                onCatalogComplete(catalogItems.Count > 0 ? ShopCatalogResult.Success : ShopCatalogResult.Empty, catalogItems);
            }

            EventManager.TriggerEvent(new BackendEvent.LoadStoreItems(catalogVersion, storeId, delegate (List<StoreItem> storeItems)
            {
                HashSet<string> owned = new HashSet<string>(GameController.Instance.player.inventory.Select(i => i.ItemId));

                busModels.Clear();
                foreach (StoreItem item in storeItems)
                {
                    if (GetBus(item.ItemId) != null)
                    {
                        busModels.Add(new ShopBusModel
                        {
                            BusId = item.ItemId,
                            VirtualCurrencyPrices = item.VirtualCurrencyPrices,
                            IsInInventory = owned.Contains(item.ItemId)
                        });
                    }
                }

                if (onStoreComplete != null)
                {
                    onStoreComplete(storeItems);
                }

                if (onComplete != null)
                {
                    onComplete();
                }
            }, delegate (PlayFab.PlayFabError error)
            {
                if (onStoreError != null)
                {
                    onStoreError(error.ErrorMessage);
                }
            }));
        }, onCatalogError));
    }

    /// <summary>
    /// The shop model of a bus in the store, or null when the store has no such bus.
    /// </summary>
    public ShopBusModel GetBusModel(string busId)
    {
        return busModels.Find(m => m.BusId == busId);
    }
}
