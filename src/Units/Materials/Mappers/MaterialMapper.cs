/*
 * Extension methods copying Material objects into MaterialEntity rows field by field. ToEntities
 * calls ToEntity for each item and returns a new list, empty when the input is null or empty.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Materials.Entities;
using welbeTra.Core.Units.Materials.Models;

namespace welbeTra.Core.Units.Materials.Mappers
{
	public static class MaterialMapper
	{
		public static MaterialEntity ToEntity(this Material material)
		{
			if(material == null)
				return null;

			return new MaterialEntity
			{
				Id = material.Id,
				LastUpdated = material.LastUpdated,
				Name = material.Name,
				CategoryId = material.CategoryId,
				Color =  material.Color,
				ExtId = material.ExtId,
				Code = material.Code,
				Description = material.Description,
				IsActive = material.IsActive
			};
		}
		
		public static List<MaterialEntity> ToEntities(this IEnumerable<Material> materials)
		{
			var result = new List<MaterialEntity>();

			if (materials == null || !materials.Any())
				return result;
			
			// ToEntity maps a null material to null, and those nulls are filtered out, so the
			// result can hold fewer entities than the input.
			result.AddRange(materials.Select(x => x.ToEntity()).Where(x => x != null));

			return result;
		}
	}
}
