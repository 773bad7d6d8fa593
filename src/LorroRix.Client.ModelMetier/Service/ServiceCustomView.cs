/*
 * Client-side service for custom views: it sends fetch, save and delete requests through the
 * model's WCF client and reads views from the model's local custom view manager. Each request
 * method takes an async flag that chooses between the model's synchronous and asynchronous send
 * calls. Saving first runs a validation pass over every view and its display items and sends
 * nothing unless all of them pass. Reads never contact the server; they return whatever the
 * manager holds for an event. Exceptions are logged as warnings, and only the save path passes
 * their message back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atom.Core;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.Service
{
  public class ServiceCustomView : Atom.Mvp.Service<LorroRixClientModel>,
    IServiceCustomView
  {
    public ServiceCustomView() { }

    /// <summary>
    /// Exposes the same manager that GetAllViews reads, so callers can reach it directly.
    /// </summary>
    public ICustomViewManager ViewMgr => Mdl.CustomViewManager;

    public void AskGetAllViews(long eventId,
      bool async = false)
    {
      try
      {
        // An event id of zero or below sends nothing and reports nothing to the caller.
        if (eventId <= 0) return;
        //--- Demande de récupération des données
        WcfMsgGetAllCustomViews msg = new(eventId);
        if (!async)
          Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
        else
          Mdl.SrvWcfClient.SendWcfMsg(msg);
      }
      catch (Exception ex)
      {
        Mdl.Logger.Warn(ex);
      }
    }

    /// <summary>
    /// Returns null when the save message was sent, otherwise the first validation or exception
    /// message; validation stops at the first failure.
    /// </summary>
    public string? AskSetViews(IEnumerable<CustomView> views,
      bool async = false)
    {
      try
      {
        if (views.IsNullOrEmpty())
          return "No view to save";

        //--- Validation de la vue côté client
        foreach (CustomView view in views)
        {
          if (string.IsNullOrWhiteSpace(view.Name))
            return "Le nom de la vue ne peut pas être vide";
          // Names are compared ignoring case, and a view is checked only against views with a
          // different Id, so an entry does not clash with itself.
          if (views.Any(v => v.Id != view.Id &&
            v.Name.Equals(view.Name, StringComparison.InvariantCultureIgnoreCase)))
            return "There is already a view named " + view.Name + " in the current list of views.";
          // Also checks names against the views the local manager already holds for the same
          // event.
          if (GetAllViews(view.EventId).Any(v => v.Id != view.Id &&
            v.Name.Equals(view.Name, StringComparison.InvariantCultureIgnoreCase)))
            return "There is already a view named " + view.Name + " in the current list of views.";
          if (view.Id < 0)
            return "L'identifiant de la vue doit être supérieur ou égal à 0";
          if (view.EventId <= 0)
            return "L'identifiant de l'évènement doit être supérieur à 0";
          if (Mdl.SrvEventSession.EventMng.GetValue(view.EventId) == null)
            return $"Event {view.EventId} not exist";

          if (string.IsNullOrWhiteSpace(view.JsonItems))
            return "Au moins un élément est requis";
          // Fills view.Items from JsonItems, so the views passed in are changed by validation.
          view.DeserializeItemsFromJSON();
          if (view.Items.IsNullOrEmpty())
            return "Au moins un élément est requis";

          foreach (DisplayItemInformation item in view.Items)
          {
            if (item.FontSize <= 0)
              return "Taille de police invalide";
            // Only stretch values 1 to 9 and style values 1 to 3 pass the two checks below.
            if ((int)item.FontStretch <= 0 || (int)item.FontStretch > 9)
              return "Étirement de police invalide";
            if ((int)item.FontStyle <= 0 || (int)item.FontStyle > 3)
              return "Style de police invalide";
            if (item.FontWeight <= 0)
              return "Poids de police invalide";
            // Fills in a missing font family instead of rejecting the item, which also changes the
            // caller's item.
            if (string.IsNullOrEmpty(item.FontFamilyName))
              item.FontFamilyName = "Arial";
            // An empty color is allowed; otherwise it needs a leading # and 7 to 9 characters in
            // total, so "#FF0000" and "#80FF0000" pass but "#FFF" fails.
            if (!string.IsNullOrWhiteSpace(item.BackColorArgb))
              if (!item.BackColorArgb.StartsWith('#') ||
                item.BackColorArgb.Length < 7 ||
                item.BackColorArgb.Length > 9)
                return "La couleur de fond doit commencer par un # et contenir 8 caractères (format ARGB)";
            if (!string.IsNullOrWhiteSpace(item.ForeColorArgb))
              if (!item.ForeColorArgb.StartsWith('#') ||
                item.ForeColorArgb.Length < 7 ||
                item.ForeColorArgb.Length > 9)
                return "La couleur du texte doit commencer par un # et contenir 8 caractères (format ARGB)";
            if (item.Height <= 0)
              return "La hauteur d'un élément doit être supérieur à 0";
            if (item.Width <= 0)
              return "La largeur d'un élément doit être supérieur à 0";
            if (item.LocationX < 0)
              return "La position en X d'un élément ne peut pas être inférieure à zero";
            if (item.LocationY < 0)
              return "La position en Y d'un élément ne peut pas être inférieure à zero";
            if (item.TabOrder <= 0)
              return "L'order de tabulation d'un élément doit être supérieur à 0";
            if (item.ZOrder <= 0)
              return "L'order Z d'un élément doit être supérieur à 0";

            if (item is DisplayFieldInformation itemField)
            {
              CustomField? fld = null;
              if (itemField.CustomFieldId <= 0)
                return "The custom field id cannot be less than or equal to zero";
              fld = Mdl.SrvCustomFieldValue.FieldMng.GetCustomField(itemField.CustomFieldId);
              if (fld == null)
                return $"The custom field with id {itemField.CustomFieldId} doesn't exist";
              // Accepts only values from 1 up to the number of ViewItemType members, so with 5
              // members the value 6 is rejected.
              if (itemField.ViewItemType <= 0 ||
                (int)itemField.ViewItemType > Enum.GetValues(typeof(ViewItemType)).Length)
                return "Le type d'item n'est pas valide";
              switch (itemField.ViewItemType)
              {
                case ViewItemType.StringSingle:
                  if (fld.ValueType != CustomFieldValueType.String)
                    return $"The label {fld.Name} is associated with to the {fld.ValueType} " +
                      CustomFieldValueType.String.ToString() + " is required";
                  // Inside the switch, continue moves on to the next display item, so a field item
                  // that passes its case skips the image check below.
                  continue;
                case ViewItemType.Numeric:
                  if (fld.ValueType == CustomFieldValueType.Number)
                    continue;
                  return $"The textbox {fld.Name} is associated with to the {fld.ValueType} " +
                    CustomFieldValueType.Number.ToString() + " is required";
                case ViewItemType.LinearModel:
                case ViewItemType.CircularModel:
                  if (fld.ValueType != CustomFieldValueType.Number)
                    return $"The textbox {fld.Name} is associated with to the {fld.ValueType} " +
                      CustomFieldValueType.Number.ToString() + " is required";
                  // Slider items need a strictly larger maximum, so min 0 with max 0 is rejected.
                  if (itemField.MaxValue <= itemField.MinValue)
                    return "La valeur maximale pour un curseur doit être supérieure à " +
                      itemField.MinValue + " mais vous avez entré " + itemField.MaxValue;
                  continue;
                case ViewItemType.CHECKBOX:
                  if (fld.ValueType != CustomFieldValueType.Number)
                    return $"The checkbox {fld.Name} is associated with to the {fld.ValueType} " +
                      CustomFieldValueType.Number.ToString() + " is required";
                  continue;
              }
            }
            if (item is DisplayImageInformation itemImage)
            {
              if (itemImage.Image == null)
                return "No image provided";
              // Integer division truncates before the comparison: 525,311 bytes gives 512 and
              // passes, while 525,312 bytes gives 513 and is rejected.
              if (((itemImage.Image.Length / 1024) > 512d)) //--- en Kbyte
                return "L'image ne peut pas dépasser plus de 512k";
            }
          }
        }

        //--- Demande de sauvegarde des données
        WcfMsgSetCustomViews msg = new(
          new WcfMsgSetCustomViews.Arguments([.. views], Mdl.InstanceID)
        );
        // The message copies the validated views into a new collection and adds the model's
        // InstanceID.
        if (!async)
          Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
        else
          Mdl.SrvWcfClient.SendWcfMsg(msg);
        return null;
      }
      catch (Exception ex)
      {
        Mdl.Logger.Warn(ex);
        // Returns the exception text instead of null, so the caller still gets a failure string.
        return ex.Message;
      }
    }

    public void AskDeleteViews(IEnumerable<long> viewIds,
      bool async = false)
    {
      try
      {
        // An empty id collection returns without sending a request.
        if (viewIds.IsNullOrEmpty()) return;
        //--- Demande de suppression des vues
        WcfMsgDeleteCustomViews msg = new(
          new WcfMsgDeleteCustomViews.Arguments([.. viewIds], Mdl.InstanceID)
        );
        if (!async)
          Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
        else
          Mdl.SrvWcfClient.SendWcfMsg(msg);
      }
      catch (Exception ex)
      {
        Mdl.Logger.Warn(ex);
      }
    }

    /// <summary>
    /// Reads from the local manager only; call AskGetAllViews first if the views for the event may
    /// not have been loaded yet.
    /// </summary>
    public IEnumerable<CustomView>? GetAllViews(long eventId)
    {
      return Mdl.CustomViewManager.GetAllViews(eventId);
    }
  }
}
