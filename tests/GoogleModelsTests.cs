/*
 * Deserializes two canned JSON replies, an autocomplete prediction list and a geocode result, with
 * Json.NET into the app's Google models, and checks that their snake_case fields land on the C#
 * properties.
 */
using Newtonsoft.Json;
using welbeTra.Core.Units.GoogleServices.Models;
using welbeTra.Core.Units.GoogleServices.Models.Geocode;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// A new callout's address comes from Google replies: the picked suggestion's place id is
    /// geocoded into the point the callout keeps (job B9).
    /// </summary>
    public class GoogleModelsTests
    {
        [Fact]
        public void Suggestion_and_geocoded_point_are_read_from_google_replies()
        {
            // place_id must map to PlaceId, and each term's value must be kept in order; the
            // offsets are not checked.
            var predictions = JsonConvert.DeserializeObject<GooglePredictionsRoot>(
                @"{""predictions"":[{""description"":""Khreshchatyk St, 22, Kyiv, Ukraine"",""place_id"":""ChIJ-abc"",
                   ""terms"":[{""offset"":0,""value"":""Khreshchatyk St""},{""offset"":17,""value"":""22""}]}],""status"":""OK""}");
            var geocode = JsonConvert.DeserializeObject<GeocodeRoot>(
                @"{""results"":[{""geometry"":{""location"":{""lat"":50.4476,""lng"":30.5218},""location_type"":""ROOFTOP""}}],""status"":""OK""}");

            var prediction = Assert.Single(predictions.Predictions);
            Assert.Equal("Khreshchatyk St, 22, Kyiv, Ukraine", prediction.Description);
            Assert.Equal("ChIJ-abc", prediction.PlaceId);
            Assert.Equal(new[] { "Khreshchatyk St", "22" }, prediction.Terms.Select(x => x.Value));
            var location = Assert.Single(geocode.Results).Geometry.Location;
            // lat and lng map to Latitude and Longtitude; the exact double values show that
            // nothing is rounded on the way in.
            Assert.Equal(50.4476, location.Latitude);
            Assert.Equal(30.5218, location.Longtitude);
        }
    }
}
