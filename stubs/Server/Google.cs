// Stands in for the back-end server (which can't be had here) and for the Google Places autocomplete and
// Geocoding web services the client calls: the same paths and JSON shape, answered from the seed's cities and addresses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace welbeTra.Stubs.Server
{
    public static class Google
    {
        /// <summary>
        /// One place known to the stand-in: a city or a street address of the seed.
        /// </summary>
        private class Place
        {
            public string Id;
            public string[] Terms;
            public string[] Kinds;
            public double Lat, Lng;
            public bool IsCity;

            public string Description => string.Join(", ", IsCity ? Terms : new[] { Terms[0] + " " + Terms[1] }.Concat(Terms.Skip(2)));
        }

        /// <summary>
        /// Names follow the request language: ru ⇒ name_ru, uk/ua ⇒ name_ua, anything else ⇒ name_en.
        /// </summary>
        private static List<Place> Places(Store store, string language)
        {
            var lang = (language ?? "").Length >= 2 ? language.Substring(0, 2).ToLowerInvariant() : "en";
            string Name(JObject row) => (string)row?[lang == "ru" ? "name_ru" : lang is "uk" or "ua" ? "name_ua" : "name_en"] ?? (string)row?["name_en"];
            var country = (string)store.Settings["country"] ?? "Ukraine";
            var cities = store.Where("cities", c => (bool?)c["is_active"] != false).ToDictionary(c => (string)c["id"]);
            var places = cities.Values.Select(c => new Place
            {
                Id = "city:" + c["id"], IsCity = true, Lat = (double?)c["latitude"] ?? 0, Lng = (double?)c["longitude"] ?? 0,
                Terms = new[] { Name(c), Name(store.Get("regions", (string)c["region_id"])), country }.Where(t => t != null).ToArray(),
                Kinds = new[] { "locality", "political", "geocode" }
            }).ToList();
            places.AddRange(store.All("addresses").Where(a => cities.ContainsKey((string)a["city_id"] ?? "")).Select(a => new Place
            {
                Id = "address:" + a["id"], Lat = (double?)a["latitude"] ?? 0, Lng = (double?)a["longitude"] ?? 0,
                Terms = new[] { (string)a["street"], (string)a["building"], Name(cities[(string)a["city_id"]]), country },
                Kinds = new[] { "street_address", "geocode" }
            }));
            return places;
        }

        /// <summary>
        /// Place Autocomplete: places whose description holds every word of input but the country's names; types=(cities)
        /// keeps cities only.
        /// </summary>
        public static JObject Autocomplete(Store store, string input, string language, string types)
        {
            var words = (input ?? "").ToLowerInvariant().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return new JObject { ["predictions"] = new JArray(), ["status"] = "INVALID_REQUEST" };
            // The country may be named in any language (the client writes "Украина").
            var country = Store.Strings(store.Settings["country_names"]).Select(n => n.ToLowerInvariant()).ToList();
            var found = Places(store, language).Where(p => (types != "(cities)" || p.IsCity) && words.All(w => country.Contains(w) || p.Description.ToLowerInvariant().Contains(w)))
                .Take(5).Select(p =>
                {
                    var offset = 0;
                    var terms = p.Terms.Select(t => new JObject { ["offset"] = offset = p.Description.IndexOf(t, offset, StringComparison.Ordinal), ["value"] = t });
                    return new JObject
                    {
                        ["description"] = p.Description, ["place_id"] = p.Id, ["reference"] = p.Id, ["terms"] = new JArray(terms), ["types"] = new JArray(p.Kinds),
                        ["structured_formatting"] = new JObject
                        {
                            ["main_text"] = p.IsCity ? p.Terms[0] : p.Terms[0] + " " + p.Terms[1], ["secondary_text"] = string.Join(", ", p.Terms.Skip(p.IsCity ? 1 : 2))
                        }
                    };
                }).ToList();
            return new JObject { ["predictions"] = new JArray(found), ["status"] = found.Count == 0 ? "ZERO_RESULTS" : "OK" };
        }

        /// <summary>
        /// Geocoding by place_id, by "country, city, street, house" address, or reverse by "lat,lng" (nearest places).
        /// </summary>
        public static JObject Geocode(Store store, string placeId, string address, string latlng, string language)
        {
            var places = Places(store, language);
            IEnumerable<Place> found;
            if (placeId != null)
                found = places.Where(p => p.Id == placeId);
            else if (latlng != null)
            {
                var parts = latlng.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                found = places.OrderBy(p => Math.Pow(p.Lat - parts[0], 2) + Math.Pow(p.Lng - parts[1], 2)).Take(2);
            }
            else
            {
                var parts = (address ?? "").Split(',').Select(s => s.Trim().ToLowerInvariant()).Where(s => s.Length > 0).ToList();
                bool Has(string term) => term != null && parts.Any(s => s.Contains(term.ToLowerInvariant()));
                found = places.Where(p => !p.IsCity && Has(p.Terms[2]) && Has(p.Terms[0])).OrderByDescending(p => Has(p.Terms[1])).Take(1).ToList();
                if (!found.Any())
                    found = places.Where(p => p.IsCity && Has(p.Terms[0])).Take(1);
            }
            var results = found.Select(p => new JObject
            {
                ["formatted_address"] = p.Description, ["place_id"] = p.Id, ["types"] = new JArray(p.Kinds),
                ["address_components"] = new JArray(p.Terms.Select((t, i) => new JObject
                {
                    ["long_name"] = t, ["short_name"] = t,
                    ["types"] = new JArray(p.IsCity ? new[] { "locality", "administrative_area_level_1", "country" }[Math.Min(i, 2)]
                                                    : new[] { "route", "street_number", "locality", "country" }[i])
                })),
                ["geometry"] = new JObject
                {
                    ["location"] = new JObject { ["lat"] = p.Lat, ["lng"] = p.Lng }, ["location_type"] = p.IsCity ? "APPROXIMATE" : "ROOFTOP"
                }
            }).ToList();
            return new JObject { ["results"] = new JArray(results), ["status"] = results.Count == 0 ? "ZERO_RESULTS" : "OK" };
        }
    }
}
