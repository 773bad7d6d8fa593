/*
 * Exposes the custom display views of the current event over versioned HTTP routes and through
 * ISeCustomViewsProxy, converting between the stored object model and the Web API model. Reads use
 * the custom view service's cache first. When the cache has nothing, they ask the service to load
 * all views of the current event and read again. Writes and deletes are accepted only from a local
 * call by an admin user, and the write answers with a fresh read. Display items are kept as a JSON
 * blob on the stored view and as three typed lists (custom fields, images, labels) in the Web API
 * model.
 */
using Asp.Versioning;
using Atom.Core;
using Atom.Mvp.WebApi;
using Atom.Mvp.WebApi.CustomAttributes;
using Microsoft.AspNetCore.Mvc;
using LorroRix.Client.IService.Service;
using LorroRix.Client.WebApi.Model;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;
using Swashbuckle.AspNetCore.Annotations;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Net;

namespace LorroRix.Client.WebApi.Controllers
{
    /// <summary>
    /// Every action route sits under lorrorix/v{version}, so version 1.0 of view 5 is served at
    /// lorrorix/v1.0/CustomView/5.
    /// </summary>
    [ApiVersion("1.0")]
    [Produces("application/json")]
    [Route("lorrorix/v{version:apiVersion}")]
    public class CustomViewController
        : ApiControllerBase<ILorroRixClientModel>, ISeCustomViewsProxy
    {
        #region Constructors

        public CustomViewController()
            : base()
        { }
        #endregion

        #region ISeCustomViewsProxy membres

        /// <summary>
        /// The explicit interface members carry NonAction so MVC does not route them; each forwards
        /// to the public action, so in-process callers get the same cache reload and, for
        /// SetCustomViews, the same local-admin check.
        /// </summary>
        [NonAction]
        IEnumerable<ISeCustomView> ISeCustomViewsProxy.GetCustomViews()
            => GetCustomViews();

        [NonAction]
        ISeCustomView ISeCustomViewsProxy.GetCustomView(long viewId)
            => GetCustomView(viewId);


        /// <summary>
        /// Cast&lt;CustomView&gt; requires each incoming item to be the Web API CustomView, such as
        /// the objects handed out by CreateObject.
        /// </summary>
        [NonAction]
        IEnumerable<ISeCustomView> ISeCustomViewsProxy.SetCustomViews(IEnumerable<ISeCustomView> customViews) =>
            SetCustomViews(customViews?.Cast<CustomView>());

        /// <summary>
        /// The factory members return Web API model types, which are the types SetCustomViews can
        /// cast back.
        /// </summary>
        [NonAction]
        ISeCustomView ISeCustomViewsProxy.CreateObject() => new CustomView();

        /// <inheritdoc/>
        [NonAction]
        ISeDisplayFieldInformation ISeCustomViewsProxy.CreateDisplayFieldInformation() => new DisplayFieldInformation();

        /// <inheritdoc/>
        [NonAction]
        ISeDisplayImageInformation ISeCustomViewsProxy.CreateDisplayImageInformation() => new DisplayImageInformation();

        /// <inheritdoc/>
        [NonAction]
        ISeDisplayLabelInformation ISeCustomViewsProxy.CreateDisplayLabelInformation() => new DisplayLabelInformation();
        #endregion

        #region Get methods
        /// <summary>
        /// Gets all the views
        /// </summary>
        /// <returns>Returns the views.</returns>
        /// <response code="200">Returns all views.</response>
        [HttpGet]
        [Route("CustomViews")]
        [LicenseLevel("ADVANCED")]
        [SwaggerResponse(StatusCodes.Status200OK, Type = typeof(IEnumerable<CustomView>))]
        public IEnumerable<CustomView> GetCustomViews()
        {
            // Views are scoped to the event currently chosen in the context selector.
            var eventId = Mdl.SrvContextSelector.CurrentEventId;

            var views = Mdl.SrvCustomView.GetAllViews(eventId);

            // A null or empty cache triggers a load from the service and a second read; while the
            // cache stays empty, this load repeats on every call.
            if (views.IsNullOrEmpty())
            {
                Mdl.SrvCustomView.AskGetAllViews(eventId, false);
                views = Mdl.SrvCustomView.GetAllViews(eventId);
            }

            // Null from the service becomes an empty array; a view whose conversion throws shows
            // up as a null entry, because ConvertToWebApiModel returns null instead of failing.
            return views?.Select(x => ConvertToWebApiModel(x))?.ToArray() ?? new CustomView[0];
        }

        /// <summary>
        /// Gets a view
        /// </summary>
        /// <returns>Returns the view.</returns>
        /// <response code="200">Returns the view.</response>
        [HttpGet]
        [Route("CustomView/{viewId}")]
        [LicenseLevel("ADVANCED")]
        [SwaggerResponse(StatusCodes.Status200OK)]
        public CustomView GetCustomView(long viewId)
        {
            // Ids of zero or below yield null without touching the service.
            if (viewId <= 0)
                return null;

            // The cache is looked up by id alone; on a miss only the current event's views are
            // loaded before the lookup is retried.
            var view = Mdl.SrvCustomView.ViewMgr.GetValue(viewId);
            if (view == null)
            {
                Mdl.SrvCustomView.AskGetAllViews(Mdl.SrvContextSelector.CurrentEventId, false);
                view = Mdl.SrvCustomView.ViewMgr.GetValue(viewId);
            }

            return ConvertToWebApiModel(view);
        }
        #endregion

        #region Post methods

        /// <summary>
        /// Sets all the views
        /// </summary>
        /// <returns>Returns all the views.</returns>
        /// <response code="200">Returns all the views.</response>
        [HttpPost]
        [Route("CustomViews")]
        [LicenseLevel("ADVANCED")]
        [SwaggerResponse(StatusCodes.Status200OK, Type = typeof(IEnumerable<CustomView>))]
        public IEnumerable<CustomView> SetCustomViews([FromBody, Required] IEnumerable<CustomView> customViews)
        {
            // Both conditions must hold: a non-admin local caller and an admin remote caller both
            // get 401.
            if (!IsLocalCall() || Mdl.CurrentUserLevelPriority != Atom.Mvp.MvpUserLevel.Admin)
                throw CreateHttpResponseException(HttpStatusCode.Unauthorized, "Your are not authorized to set custom views.");

            var objs = new List<LorroRix.ObjectData.CustomView>(customViews.Count());
            foreach (var view in customViews)
            {
                // Every view is converted before anything is saved, so one bad view fails the
                // whole request with 400 and AskSetViews is never called.
                var newView = ConvertToObjectModel(view, out string errMsg);

                if (newView is null)
                    throw CreateHttpResponseException(HttpStatusCode.BadRequest, "An error occured when converting the view to db object. " + errMsg);

                objs.Add(newView);
            }

            // AskSetViews reports failure as a message string; null or empty means success.
            var error = Mdl.SrvCustomView.AskSetViews(objs, false);

            if (!string.IsNullOrEmpty(error))
                throw CreateHttpResponseException(HttpStatusCode.BadRequest, error);

            // The response is a fresh read of the current event's views rather than an echo of the
            // input, so it includes item ids generated during conversion and omits posted views of
            // other events.
            return GetCustomViews();
        }

        #endregion

        #region Delete methods
        /// <summary>
        /// Deletes some views
        /// </summary>
        /// <response code="200">Returns response.</response>
        [HttpDelete]
        [Route("CustomViews")]
        [LicenseLevel("ADVANCED")]
        public bool DeleteCustomViews([FromBody, Required] IEnumerable<long> customViewIds)
        {
            if (!IsLocalCall() || Mdl.CurrentUserLevelPriority != Atom.Mvp.MvpUserLevel.Admin)
                throw CreateHttpResponseException(System.Net.HttpStatusCode.Unauthorized, "Your are not authorized to delete custom views.");

            Mdl.SrvCustomView.AskDeleteViews(customViewIds, false);

            // Returns true when none of the requested ids remain among the current event's views;
            // asking to delete 4 and 9 while 9 is still listed gives false. Ids of other events
            // never appear in that list, so they count as deleted.
            return !Mdl.SrvCustomView.GetAllViews(Mdl.SrvContextSelector.CurrentEventId)
                    .Any(x => customViewIds.Contains(x.Id));
        }

        #endregion

        #region Private helpers

        /// <summary>
        /// Converts the OjbectModel <see cref="CustomView"/> to the WebApiModel <see cref="CustomView"/>.
        /// </summary>
        /// <param name="view">The custom view to convert.</param>
        /// <returns>Returns the WeApiModel object.</returns>
        private CustomView ConvertToWebApiModel(LorroRix.ObjectData.CustomView? view)
        {
            if (view == null)
                return null;

            // Any exception thrown during conversion, including one from JSON deserialization,
            // becomes a null result.
            try
            {
                var retCV = new CustomView()
                {
                    EventId = view.EventId,
                    Id = view.Id,
                    Name = view.Name
                };

                // Deserialize the items from JSON.
                view.DeserializeItemsFromJSON();

                // Copy the items
                var items = view.Items;

                // With no items, retCV.Items is left unset rather than set to an empty collection.
                if (!items.IsNullOrEmpty())
                {
                    retCV.Items = new DisplayItemCollection();
                    foreach (var item in items)
                    {
                        DisplayItemInformation? displayItem = null;

                        // Each stored item goes by its runtime type into one of the three typed
                        // lists; a field item also carries its field id, item type and value
                        // range.
                        if (item is LorroRix.ObjectData.DisplayFieldInformation)
                        {
                            var dispFieldInfo = item as LorroRix.ObjectData.DisplayFieldInformation;

                            displayItem = new DisplayFieldInformation()
                            {
                                CustomFieldId = dispFieldInfo.CustomFieldId,
                                ViewItemType = dispFieldInfo.ViewItemType.ConvertBackTo<ViewItemType>(),
                                MaxValue = dispFieldInfo.MaxValue,
                                MinValue = dispFieldInfo.MinValue,
                            };

                            // The item is added before the shared fields are set; it is the same
                            // reference as displayItem, so the assignments below still reach the
                            // listed object.
                            retCV.Items.CustomFields.Add(displayItem as DisplayFieldInformation);
                        }
                        else if (item is LorroRix.ObjectData.DisplayImageInformation)
                        {
                            var dispImageInfo = item as LorroRix.ObjectData.DisplayImageInformation;

                            displayItem = new DisplayImageInformation()
                            {
                                Image = dispImageInfo.Image,
                            };

                            retCV.Items.Images.Add(displayItem as DisplayImageInformation);
                        }
                        else if (item is LorroRix.ObjectData.DisplayLabelInformation)
                        {
                            var dispLabelInfo = item as LorroRix.ObjectData.DisplayLabelInformation;

                            displayItem = new DisplayLabelInformation()
                            {
                                LabelText = dispLabelInfo.LabelText,
                            };

                            retCV.Items.Labels.Add(displayItem as DisplayLabelInformation);
                        }

                        // These fields are common to all item kinds; font stretch, style and
                        // weight are mapped back from the stored enums to the Web API enums.
                        displayItem.BackColorArgb = item.BackColorArgb;
                        displayItem.FontFamilyName = item.FontFamilyName;
                        displayItem.FontSize = item.FontSize;
                        displayItem.FontStretch = item.FontStretch.ConvertBackTo<FontStretch>();
                        displayItem.FontStyle = item.FontStyle.ConvertBackTo<FontStyle>();
                        displayItem.FontWeight = item.FontWeight.ConvertBackTo<FontWeight>();
                        displayItem.ForeColorArgb = item.ForeColorArgb;
                        displayItem.Height = item.Height;
                        displayItem.Id = item.Id;
                        displayItem.LocationX = item.LocationX;
                        displayItem.LocationY = item.LocationY;
                        displayItem.TabOrder = item.TabOrder;
                        displayItem.Width = item.Width;
                        displayItem.ZOrder = item.ZOrder;
                    }
                }

                return retCV;
            }
            catch (Exception)
            {

                return null;
            }
        }

        /// <summary>
        /// Copies the shared fields from a Web API item onto a stored item, the reverse of the copy
        /// in ConvertToWebApiModel, mapping the font enums to the StaticData types.
        /// </summary>
        private void CopyDisplayItemFields(LorroRix.ObjectData.DisplayItemInformation dest, DisplayItemInformation source)
        {
            dest.BackColorArgb = source.BackColorArgb;
            dest.FontFamilyName = source.FontFamilyName;
            dest.FontSize = source.FontSize;
            dest.FontStretch = source.FontStretch.ConvertTo<LorroRix.StaticData.FontStretch>();
            dest.FontStyle = source.FontStyle.ConvertTo<LorroRix.StaticData.FontStyle>();
            dest.FontWeight = source.FontWeight.ConvertTo<LorroRix.StaticData.FontWeight>();
            dest.ForeColorArgb = source.ForeColorArgb;
            dest.Height = source.Height;
            // An empty Guid is replaced by a fresh one, so a posted item without an id is stored
            // with a unique id, and each repost without the id creates another.
            dest.Id = source.Id == Guid.Empty ? Guid.NewGuid() : source.Id;
            dest.LocationX = source.LocationX;
            dest.LocationY = source.LocationY;
            dest.TabOrder = source.TabOrder;
            dest.Width = source.Width;
            dest.ZOrder = source.ZOrder;
        }

        /// <summary>
        /// Converts the WebApiModel <see cref="CustomView"/> to the OjbectModel <see cref="CustomView"/>.
        /// </summary>
        /// <param name="view">The custom view to convert.</param>
        /// <returns>Returns the ObjectModel object.</returns>
        private LorroRix.ObjectData.CustomView ConvertToObjectModel(CustomView view, out string errMsg)
        {
            // errMsg stays null on success and carries a message whenever null is returned.
            errMsg = null;

            if (view == null)
            {
                errMsg = "The view is null.";
                return null;
            }

            try
            {
                var retCV = new LorroRix.ObjectData.CustomView()
                {
                    EventId = view.EventId,
                    Id = view.Id,
                    Name = view.Name,
                };

                var items = view.Items;

                // A view with null Items is returned without calling SerializeItemsToJSON.
                if (items != null)
                {
                    // Copy the items
                    var finalItems = new List<LorroRix.ObjectData.DisplayItemInformation>();

                    // The flat list holds custom fields first, then images, then labels, each in
                    // input order; null entries in any list are skipped.
                    if (!items.CustomFields.IsNullOrEmpty())
                    {
                        foreach (var item in items.CustomFields)
                        {
                            if (item == null)
                                continue;

                            // Display field
                            var dispFieldInfo = new LorroRix.ObjectData.DisplayFieldInformation()
                            {
                                CustomFieldId = item.CustomFieldId,
                                ViewItemType = item.ViewItemType.ConvertTo<LorroRix.StaticData.ViewItemType>(),
                                MaxValue = item.MaxValue,
                                MinValue = item.MinValue,
                            };

                            CopyDisplayItemFields(dispFieldInfo, item);

                            finalItems.Add(dispFieldInfo);
                        }
                    }

                    if (!items.Images.IsNullOrEmpty())
                    {
                        foreach (var item in items.Images)
                        {
                            if (item == null)
                                continue;

                            // Display image
                            var dispImageInfo = new LorroRix.ObjectData.DisplayImageInformation()
                            {
                                Image = item.Image,
                            };

                            CopyDisplayItemFields(dispImageInfo, item);

                            finalItems.Add(dispImageInfo);
                        }
                    }

                    if (!items.Labels.IsNullOrEmpty())
                    {
                        foreach (var item in items.Labels)
                        {
                            if (item == null)
                                continue;

                            // Display label
                            var dispLabelInfo = new LorroRix.ObjectData.DisplayLabelInformation()
                            {
                                LabelText = item.LabelText,
                            };

                            CopyDisplayItemFields(dispLabelInfo, item);

                            finalItems.Add(dispLabelInfo);
                        }
                    }

                    // Serrialize items to JSON
                    retCV.SerializeItemsToJSON(finalItems);
                }

                return retCV;
            }
            catch (Exception ex)
            {
                // The exception message is passed back so SetCustomViews can append it to its 400
                // response.
                errMsg = ex.Message;
                return null;
            }
        }
        #endregion
    }
}
