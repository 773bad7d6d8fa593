/*
 * Fills in missing parameter descriptions in generated Swagger operations from the ApiExplorer
 * metadata of the parameter with the same name. Descriptions already present are kept, and
 * parameters with no match stay without one.
 */
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Linq;

namespace LorroRix.Client.WebApi;

public class SwaggerDefaultValues : IOperationFilter
{
    public void Apply(OpenApiOperation operation, OperationFilterContext context)
    {
        if (operation?.Parameters == null)
        {
            return;
        }

        foreach (var parameter in operation.Parameters)
        {
            var description = context?.ApiDescription?.ParameterDescriptions?.FirstOrDefault(p => p.Name == parameter.Name);

            if (parameter.Description == null)
            {
                parameter.Description = description?.ModelMetadata?.Description;
            }
        }
    }
}
