using System;
using System.Collections.Generic;
using BusSimulator.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map screen. It puts a marker for each city of the world map on the map (mapContent) and raises
/// CityMapGenerated; the player picks a source city and then a destination, and the map builds the
/// route between them along the world map's shortest path: the cities with the sections between each
/// two of them, each with the gate the bus enters it by, and the minimap of each. The route goes to
/// GameController (playerTracks, minimapIDs, shortestPath) for the game mode to start on.
/// </summary>
public class MapMenu : MonoBehaviour
{
    public enum AreaType
    {
        CITY,
        PORT,
        INBETWEEN,
        TOLL
    }

    /// <summary>
    /// One section of a route: Name is its scene, GateId the gate the bus enters it by (a city where
    /// the route starts is entered at its station, "S-01"; HasGate is false there).
    /// </summary>
    public class MapTrack
    {
        public string Name;
        public string Label;
        public bool IsInBetween;
        public AreaType AreaType;
        public string StationName;
        public string GateId;
        public bool HasGate;
    }

    /// <summary>
    /// What the map knows of an area (a city or a section between cities): its label, type and minimap,
    /// and for a city where its marker stands on the map. From Resources "Map/MapAreas".
    /// </summary>
    [Serializable]
    public class MapArea
    {
        public string name;
        public string label;
        public AreaType areaType;
        public string minimap;
        public Vector2 mapPosition;
    }

    [Serializable]
    public class MapAreaList
    {
        public MapArea[] areas = new MapArea[0];
    }

    /// <summary>A city's marker on the map: its button and its title.</summary>
    public class CityMarker
    {
        public string name;
        public Button button;
        public Text title;
    }

    public const string STATION_GATE = "S-01";

    public GameObject mapContent;
    public Text routeText;
    public Button playButton;
    public Color sourceColor = Color.green;
    public Color destinationColor = Color.red;

    public Dictionary<string, CityMarker> citiesLookup = new Dictionary<string, CityMarker>();
    public event Action CityMapGenerated;

    public string SourceCity { get; private set; }
    public string DestinationCity { get; private set; }

    MapAreaList _areas;

    void Start()
    {
        GenerateCityMap();

        if (playButton != null)
        {
            playButton.onClick.AddListener(StartRoute);
            playButton.interactable = IsRouteReady();
        }
    }

    void GenerateCityMap()
    {
        foreach (City city in GameController.Instance.database.cities)
        {
            string cityName = city.name;
            MapArea area = GetArea(cityName);

            GameObject marker = new GameObject("City_" + cityName, typeof(RectTransform), typeof(Image), typeof(Button));
            marker.transform.SetParent(mapContent.transform, false);
            ((RectTransform)marker.transform).anchoredPosition = area != null ? area.mapPosition : Vector2.zero;

            GameObject titleObject = new GameObject("Title", typeof(RectTransform), typeof(Text));
            titleObject.transform.SetParent(marker.transform, false);
            Text title = titleObject.GetComponent<Text>();
            title.text = area != null && !string.IsNullOrEmpty(area.label) ? area.label : cityName;

            Button button = marker.GetComponent<Button>();
            button.onClick.AddListener(() => SelectCity(cityName));

            citiesLookup[cityName] = new CityMarker { name = cityName, button = button, title = title };
        }

        ShowSelection();

        if (CityMapGenerated != null)
        {
            CityMapGenerated();
        }
    }

    /// <summary>
    /// The first city picked is the source, the next other city the destination, which builds the
    /// route; picking again starts a new choice from that city.
    /// </summary>
    public void SelectCity(string cityName)
    {
        if (SourceCity == null || DestinationCity != null)
        {
            SourceCity = cityName;
            DestinationCity = null;
        }
        else if (cityName != SourceCity)
        {
            DestinationCity = cityName;
            BuildRoute();
        }

        ShowSelection();
    }

    /// <summary>
    /// Builds a saved route again from its source and destination (continuing a session).
    /// </summary>
    public void RebuildRoute(string sourceCity, string destinationCity)
    {
        SourceCity = sourceCity;
        DestinationCity = destinationCity;
        BuildRoute();
        ShowSelection();
    }

    /// <summary>
    /// The play button: the game mode starts on the chosen route.
    /// </summary>
    public void StartRoute()
    {
        if (IsRouteReady())
        {
            GameController.Instance.gameMode.StartGame(false);
        }
    }

    bool IsRouteReady()
    {
        GameController gc = GameController.Instance;
        return DestinationCity != null && gc.playerTracks != null && gc.playerTracks.Count > 1
            && gc.playerTracks[0].Name == SourceCity && gc.playerTracks[gc.playerTracks.Count - 1].Name == DestinationCity;
    }

    void BuildRoute()
    {
        GameController gc = GameController.Instance;
        Database db = gc.database;

        // shortest_path gives the destination first.
        List<string> path = db.worldMap.shortest_path(SourceCity, DestinationCity);
        gc.shortestPath = path;

        List<string> cities = new List<string>(path);
        cities.Reverse();

        List<MapTrack> tracks = new List<MapTrack>();
        List<string> minimaps = new List<string>();

        if (cities.Count > 0)
        {
            AddCity(tracks, minimaps, cities[0], STATION_GATE, false);
        }

        for (int i = 0; i + 1 < cities.Count; i++)
        {
            string from = cities[i];
            string to = cities[i + 1];

            // A road lists its sections from its first city to its second.
            foreach (Database.Road road in db.roads)
            {
                if ((road.from == from && road.to == to) || (road.from == to && road.to == from))
                {
                    List<string> sections = new List<string>(road.sections);
                    if (road.from == to)
                    {
                        sections.Reverse();
                    }

                    foreach (string section in sections)
                    {
                        AddSection(tracks, minimaps, section, from);
                    }
                    break;
                }
            }

            // Every section on the way, and the next city, is entered by the gate of the road from
            // the city before it.
            AddCity(tracks, minimaps, to, from, true);
        }

        gc.playerTracks = tracks;
        gc.minimapIDs = minimaps;
    }

    void AddCity(List<MapTrack> tracks, List<string> minimaps, string cityName, string gateId, bool hasGate)
    {
        City city = Database.GetCity(cityName);
        MapArea area = GetArea(cityName);

        tracks.Add(new MapTrack
        {
            Name = cityName,
            Label = area != null && !string.IsNullOrEmpty(area.label) ? area.label : cityName,
            IsInBetween = false,
            AreaType = area != null ? area.areaType : AreaType.CITY,
            StationName = city != null ? city.station : string.Empty,
            GateId = gateId,
            HasGate = hasGate
        });
        minimaps.Add(city != null ? city.mapId : string.Empty);
    }

    void AddSection(List<MapTrack> tracks, List<string> minimaps, string sectionName, string gateId)
    {
        MapArea area = GetArea(sectionName);

        tracks.Add(new MapTrack
        {
            Name = sectionName,
            Label = area != null && !string.IsNullOrEmpty(area.label) ? area.label : sectionName,
            IsInBetween = true,
            AreaType = area != null ? area.areaType : AreaType.INBETWEEN,
            StationName = string.Empty,
            GateId = gateId,
            HasGate = true
        });
        minimaps.Add(area != null ? area.minimap : string.Empty);
    }

    MapArea GetArea(string areaName)
    {
        if (_areas == null)
        {
            TextAsset text = Resources.Load<TextAsset>("Map/MapAreas");
            _areas = text != null ? JsonUtility.FromJson<MapAreaList>(text.text) : new MapAreaList();
        }

        foreach (MapArea area in _areas.areas)
        {
            if (area.name == areaName)
            {
                return area;
            }
        }
        return null;
    }

    /// <summary>
    /// Marks the chosen cities and shows the route's labels.
    /// </summary>
    void ShowSelection()
    {
        foreach (KeyValuePair<string, CityMarker> pair in citiesLookup)
        {
            Image image = pair.Value.button.GetComponent<Image>();
            image.color = pair.Key == SourceCity ? sourceColor : pair.Key == DestinationCity ? destinationColor : Color.white;
        }

        bool ready = IsRouteReady();

        if (routeText != null)
        {
            if (ready)
            {
                List<string> labels = GameController.Instance.playerTracks.ConvertAll(t => t.Label);
                routeText.text = string.Join(" - ", labels.ToArray());
            }
            else
            {
                routeText.text = SourceCity ?? string.Empty;
            }
        }

        if (playButton != null)
        {
            playButton.interactable = ready;
        }
    }
}
