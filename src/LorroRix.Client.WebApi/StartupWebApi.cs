/*
 * Sets up the Web API startup with Swagger generation and Swagger UI on top of the base startup.
 * ConfigureServices loads the assembly's XML documentation once and resolves inheritdoc markers in
 * response descriptions to constant values. It then feeds the result to SwaggerGen together with
 * the operation and schema filters. Configure serves the document as OpenAPI 2.0 and points the UI
 * at it. The document name "1.0" registered in SwaggerDoc must match the path the UI endpoint
 * uses.
 */
using Atom.Mvp.WebApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;

namespace LorroRix.Client.WebApi;

public class StartupWebApi : WebApiStartupBase
{
    public StartupWebApi() : base("LorroRixApi", null) { }

    public override void Configure(IApplicationBuilder app, IHostEnvironment env)
    {
        base.Configure(app, env);

        app.UseSwagger(options =>
        {
            options.OpenApiVersion = OpenApiSpecVersion.OpenApi2_0;
            // With this template, document "1.0" is served at /swagger/docs/1.0/swagger.json,
            // which is where the relative UI endpoint below resolves.
            options.RouteTemplate = "/swagger/docs/{documentName}/swagger.json";
        }).UseSwaggerUI(options =>
        {
            options.SwaggerEndpoint($"docs/1.0/swagger.json", "LorroRix API V1.0");
        });
    }

    public override void ConfigureServices(IServiceCollection services)
    {
        base.ConfigureServices(services);

        // The XML is loaded before SwaggerGen is registered, so a missing documentation file makes
        // service configuration fail rather than the first document request.
        var xmlDoc = this.PrepareXmlDocumentation();

        if (this.ApiVersioningBuilder != null)
        {
            this.ApiVersioningBuilder.AddApiExplorer(options =>
            {
                options.SubstituteApiVersionInUrl = true;
                options.SubstitutionFormat = "VV";
                options.GroupNameFormat = "VV";
            });
        }

        services.AddSwaggerGen(options =>
        {
            // Operation ids take the form Controller_Action, for example Cars_GetAll for action
            // GetAll on controller Cars.
            options.CustomOperationIds(e => $"{e.ActionDescriptor.RouteValues["controller"]}_{e.ActionDescriptor.RouteValues["action"]}");

            options.SwaggerDoc("1.0", new OpenApiInfo
            {
                Version = @"1.0",
                Title = @"Example Vendor LorroRix API v1.0",
                Description = @"This API enables you to access LorroRix data.",
                Contact = new OpenApiContact
                {
                    Name = @"Example Vendor",
                    Url = new Uri(@"http://www.vendor.example/software.html"),
                    Email = @"support@vendor.example"
                },
                License = new OpenApiLicense
                {
                    Name = @"Copyright © Example Vendor"
                }
            });

            options.UseInlineDefinitionsForEnums();

            options.OperationFilter<SwaggerDefaultValues>();
            options.SchemaFilter<IEnumerableInParameterXmlFilter>();
            // Each time SwaggerGen asks for the comments, a fresh reader is created over the
            // already processed XElement.
            options.IncludeXmlComments(() => new XPathDocument(xmlDoc.CreateReader()));

            options.EnableAnnotations();
        });

        services.AddSwaggerGenNewtonsoftSupport();
    }

    private XElement PrepareXmlDocumentation()
    {
        var xmlFolderPath = AppDomain.CurrentDomain.BaseDirectory;
        var xmlFileName = Assembly.GetExecutingAssembly().GetName().Name + ".XML";
        var documentation = XElement.Load(Path.Combine(xmlFolderPath, xmlFileName));

        // Add constant documentations in doc: 'inheritdoc'
        foreach (var response in documentation.XPathSelectElements("/members/member/response[inheritdoc[@cref]]"))
        {
            var marker = response.Element("inheritdoc");
            var fieldReference = marker.Attribute("cref").Value;
            // Keeps the text after the last dot, so a cref of F:Namespace.Type.Name yields Name.
            // That name is then looked up by reflection as a field on ControllerBase.
            var fieldName = fieldReference.Substring(fieldReference.LastIndexOf('.') + 1);
            // The whole content of the response element, marker included, is replaced with that
            // constant's value.
            marker.Parent.ReplaceNodes(typeof(ControllerBase).GetField(fieldName).GetRawConstantValue());
        }

        return documentation;
    }
}
