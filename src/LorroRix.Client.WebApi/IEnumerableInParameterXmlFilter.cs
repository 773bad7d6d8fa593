/*
 * Gives collection-typed Swagger schemas an XML element name. When the schema type is a generic
 * interface whose first type argument is a class other than string, it attaches a wrapped XML
 * object named after that argument. For example, IEnumerable<Car> gets XML name "Car" with Wrapped
 * true. Schemas that already carry XML settings are left alone.
 */
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;
using System.Linq;

namespace LorroRix.Client.WebApi;

public class IEnumerableInParameterXmlFilter : ISchemaFilter
{
    public void Apply(IOpenApiSchema schema, SchemaFilterContext context)
    {
        var type = context.Type;

        if (type.IsInterface && type.GenericTypeArguments != null && type.GenericTypeArguments.Count() > 0)
        {
            var subType = type.GenericTypeArguments[0];

            // The name test ignores case, so System.String, whose Name is "String", is excluded.
            if (schema.Xml == null && subType.IsClass && !subType.Name.Equals("string", StringComparison.InvariantCultureIgnoreCase))
            {
                // Only the concrete OpenApiSchema lets Xml be set here; any other IOpenApiSchema
                // implementation is skipped.
                var openApiSchema = schema as OpenApiSchema;

                if (openApiSchema is not null)
                {
#pragma warning disable CS8601 // Possible null reference assignment.
                    openApiSchema.Xml = new OpenApiXml()
                    {
                        Name = type.GenericTypeArguments[0].Name,
                        Wrapped = true
                    };
#pragma warning restore CS8601 // Possible null reference assignment.
                }
            }
        }
    }
}
