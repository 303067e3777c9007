/*
 * A physical group read from JSON and stored in the SQLite table physicalgroups, with its
 * nutrition groups held only in memory. Every assignment of its selection state is pushed to
 * subscribers through a Reactive subject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Subjects;
using Newtonsoft.Json;
using SQLite;

namespace BradaRio.Models;

[LocalizableAttribute(false)]
[Table("physicalgroups")]
public class PhysicalGroupModel
{
    [PrimaryKey, JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    private bool _isSelected;
    private readonly Subject<Tuple<bool, bool>> _selected = new Subject<Tuple<bool, bool>>();

    // Item1: the new selection, Item2: whether it changed.
    public bool IsSelected
    {
        get => _isSelected;
        // Publishes on every assignment, even when the value is unchanged, so subscribers use
        // Item2 to spot real changes. Setting true twice from false emits (true, true) and then
        // (true, false).
        set
        {
            var changed = _isSelected != value;
            _isSelected = value;
            _selected.OnNext(Tuple.Create(value, changed));
        }
    }

    /// <summary>
    /// Ignore keeps the observable out of the SQLite columns.
    /// </summary>
    [Ignore]
    public IObservable<Tuple<bool, bool>> SendSelectedToViewstateSubject => _selected;

    [JsonProperty("isVisibleViaMobileApp")]
    public bool? IsVisibleViaMobileApp { get; set; }

    /// <summary>
    /// Ignored by SQLite, so a group loaded from the database starts with an empty list.
    /// </summary>
    [Ignore, JsonProperty("nutritionGroups")]
    public List<GroupModel> NutritionGroups { get; set; } = new List<GroupModel>();
}
