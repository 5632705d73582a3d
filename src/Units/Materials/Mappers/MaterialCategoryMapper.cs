/*
 * Extension methods copying MaterialCategory objects into MaterialCategoryEntity rows field by
 * field. ToEntities calls ToEntity for each item and returns a new list, empty when the input is
 * null or empty.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Materials.Entities;
using welbeTra.Core.Units.Materials.Models;

namespace welbeTra.Core.Units.Materials.Mappers
{
	public static class MaterialCategoryMapper
	{
		public static MaterialCategoryEntity ToEntity(this MaterialCategory materialCategory)
		{
			if (materialCategory == null)
				return null;

			return new MaterialCategoryEntity
			{
				Id = materialCategory.Id,
				Name = materialCategory.Name,
				Type = materialCategory.Type,
				LastUpdated = materialCategory.LastUpdated,
				CanEdit =  materialCategory.CanEdit
			};
		}

		public static List<MaterialCategoryEntity> ToEntities(this IEnumerable<MaterialCategory> materialCategories)
		{
			var result = new List<MaterialCategoryEntity>();

			if (materialCategories == null || !materialCategories.Any())
				return result;

			// ToEntity turns a null item into null, and those nulls are dropped here, so the
			// result can be shorter than the input.
			result.AddRange(materialCategories.Select(x => x.ToEntity()).Where(x => x != null));

			return result;
		}
	}
}
