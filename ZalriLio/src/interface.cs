/*
 * Declares contracts for applying a default sort, for option panels that raise hot-track and
 * dispose events, the hot-track handler type, and identified values raising ValueChanged.
 */
using System;

interface IDefaultSortable
   {
   void ApplyDefaultSorting();
   }

internal interface IOptionPanel
   {
   event OptionHotTrackEventHandler OptionHotTracked;

   AnalysisOptionsComponent Controller { get; }

   event EventHandler Disposed;
   }

internal delegate void OptionHotTrackEventHandler( object sender, OptionHotTrackEventArgs e );

interface IOptionValue
   {
   object Value { get; set; }
   string Identifier { get; }

   event EventHandler ValueChanged;
   }
