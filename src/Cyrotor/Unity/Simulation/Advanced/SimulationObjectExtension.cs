/*
 * Copies tags and property values from a model SimulationObject onto another object, or onto a new
 * one, without copying its descriptors. Values are reproduced by solving for base values: for each
 * property, the target's base is zeroed, the object is refreshed, and the base is set to the gap
 * between the model value and what remains. Proportional properties copy their Ratio instead. Both
 * copy methods hold the shared SimulationObject.Mutex for the whole operation. Each ends with a
 * check pass that logs properties whose copied value still differs by more than Epsilon.
 */
#region Using Directives

using System;
#endregion

namespace Cyrotor.Unity.Simulation.Advanced
{
	using Math = System.Math;

	public static class SimulationObjectExtension
	{
		#region constant
		/// <summary>
		/// Tolerance for treating two float values as equal, both when skipping a copy and when
		/// checking the result.
		/// </summary>
		private const float Epsilon = 0.0000000001f;
		#endregion

		#region public methods
		/// <summary>
		/// Copy tags from a model simulation object
		/// </summary>
		public static void CopyTags(this SimulationObject simulationObject, SimulationObject simulationObjectModel)
		{
			// Tags already on the target are kept and no tag is added twice. Target tags absent
			// from the model stay.
			if (simulationObjectModel == null)
				throw new ArgumentNullException("simulationObjectModel");
			Diagnostics.Assert(simulationObject != null);
			if (simulationObjectModel.Tags != null)
			{
				for (int index = 0; index < simulationObjectModel.Tags.Length; index++)
				{
					StaticString tag = (StaticString)simulationObjectModel.Tags[index];
					if (!simulationObject.Tags.Contains(tag))
					{
						simulationObject.Tags.AddTag(tag);
					}
				}
			}

		}
		/// <summary>
		/// This method doesn't copy the Simulation Object Descrpitor ! 
		/// </summary>
		public static void CopyFlat(this SimulationObject simulationObject, SimulationObject simulationObjectModel)
		{
			// The null check runs before the mutex is taken, so this exception leaves the mutex
			// unowned.
			if (simulationObjectModel == null)
				throw new ArgumentNullException("simulationObjectModel");
			while (!SimulationObject.Mutex.WaitOne()){};
			try
			{

				Diagnostics.Assert(simulationObject != null);

				//copy tags
				CopyTags(simulationObject, simulationObjectModel);

				//create simulation properties
				if (simulationObjectModel.Properties != null)
				{

					// Both objects are refreshed so that the model's values and the target's property
					// list are current before comparing.
					simulationObjectModel.Unsafe_Refresh();

					simulationObject.Unsafe_Refresh();

					var count  = simulationObjectModel.Properties.Count;
					for (int index = 0; index < count ; index++)
					{
						SimulationProperty simulationPropertyModel = simulationObjectModel.Properties.Data[index];
						Diagnostics.Assert(simulationPropertyModel != null);

						// Properties are kept sorted by name. A negative result is the complement of
						// the insertion point, so adding there keeps the order. Target properties the
						// model lacks are left untouched.
						int propertyIndex = simulationObject.Properties.BinarySearch(simulationPropertyModel.PropertyDescriptor.Name);
						if (propertyIndex < 0)
						{
							propertyIndex = ~propertyIndex;


							simulationObject.Unsafe_AddProperty(propertyIndex, SimulationHelpers.CreateSimulationProperty(simulationPropertyModel.PropertyDescriptor, simulationObject));
						}

					} // for index

					// copy value
				
					// we try to copy at most once per property
					bool mustMinAgain;
					int step = 0;
					// Setting one base value and refreshing can shift other computed values, so passes
					// repeat while any base changed. Passes are capped at the model's property count,
					// so one property means a single pass.
					do
					{
						mustMinAgain = false;
						for (int index = 0; index < count; index++)
						{
							SimulationProperty simulationPropertyModel = simulationObjectModel.Properties.Data[index];
							Diagnostics.Assert(simulationPropertyModel != null);

							int propertyIndex = simulationObject.Properties.BinarySearch(simulationPropertyModel.PropertyDescriptor.Name);
							if (propertyIndex < 0)
							{
								propertyIndex = ~propertyIndex;


								simulationObject.Unsafe_AddProperty(propertyIndex, SimulationHelpers.CreateSimulationProperty(simulationPropertyModel.PropertyDescriptor, simulationObject));
							}

							if (simulationPropertyModel.PropertyDescriptor is SimulationPropertyDescriptor_Proportional)
							{
								// Proportional properties are matched by sharing the model's Ratio,
								// not by solving for a base value.
								SimulationProperty_Proportional simPropertySimObjects = simulationObject.Properties.Data[propertyIndex] as SimulationProperty_Proportional;
								SimulationProperty_Proportional simPropertyModel = simulationPropertyModel as SimulationProperty_Proportional;
								simPropertySimObjects.Ratio = simPropertyModel.Ratio;
							}	
							else
							{
								var modeleValue = simulationPropertyModel.Value;
								float localSimValue = simulationObject.Properties.Data[propertyIndex].ComputedValue;

								// The model's Value is compared with the target's ComputedValue, and
								// properties already within Epsilon are skipped.
								if (Math.Abs(modeleValue - localSimValue) < Epsilon)
									continue; // no need to copy

								//set the simulation property value equal to 0 and refresh the simobject to get the data about composition and the default value without simulation descriptor effects
								simulationObject.Unsafe_SetPropertyBaseValue((string)simulationPropertyModel.Name, 0f);
								simulationObject.Unsafe_Refresh();

								// With the base at zero, this is what descriptors and defaults alone
								// produce. For example, a model value of 12 and a remainder of 5 give
								// a base of 7.
								localSimValue = simulationObject.Properties.Data[propertyIndex].ComputedValue;

								//calculate the value to set
								var newBaseValue = modeleValue - localSimValue;
								if (Math.Abs(newBaseValue) > Epsilon)
								{
									//set the new value
									simulationObject.Unsafe_SetPropertyBaseValue((string)simulationPropertyModel.Name, newBaseValue);
									mustMinAgain = true; //an other pass to really copy the min value
								}
							}
						}
						simulationObject.Unsafe_Refresh();
						step++;
					} while (mustMinAgain && step < count);
				}

				// check
				if (simulationObjectModel.Properties != null)
				{

					//check duplication
					for (int index = 0; index < simulationObjectModel.Properties.Count; index++)
					{
						SimulationProperty simulationPropertyModel = simulationObjectModel.Properties.Data[index];
						Diagnostics.Assert(simulationPropertyModel != null);

						StaticString propertyName = simulationPropertyModel.Name;
						var modelValue = simulationObjectModel.Unsafe_GetPropertyValue(propertyName);
						var simValue = simulationObject.Unsafe_GetPropertyValue(propertyName);

						if ((Math.Abs(modelValue - simValue) > Epsilon))
						{
							// Only properties whose composition is Unknown are logged here; a mismatch
							// on any other composition passes silently.
							if (simulationPropertyModel.PropertyDescriptor.Composition == SimulationPropertyComposition.None)
							{
								Diagnostics.LogError("Simulation object {0} flat copy failed for property {1}: copied value={2} origin value={3}.", simulationObjectModel.Name, propertyName, simValue, modelValue);
							}
						}
					} // for index
				}
			}
			finally
			{
				// Reached on every return or exception; the mutex acquired above is released only here.
				SimulationObject.Mutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// The returned object is new and named objectName; it receives the tags and solved base
		/// values but none of the descriptors.
		/// </summary>
		public static SimulationObject DuplicateFlat(this SimulationObject simulationObject, StaticString objectName)
		{
			while (!SimulationObject.Mutex.WaitOne()){};
			try
			{
				Diagnostics.Assert(simulationObject != null);

				simulationObject.Unsafe_Refresh();

				//New simulation object
				var InvisibleSimObject = new SimulationObject(objectName);

				//copy tags
				CopyTags(InvisibleSimObject, simulationObject);

				//create simulation properties
				if (simulationObject.Properties != null)
				{

					int count = simulationObject.Properties.Count;
					for (int index = 0; index < count; index++)
					{
						SimulationProperty simulationPropertyModel = simulationObject.Properties.Data[index];
						Diagnostics.Assert(simulationPropertyModel != null);

						int propertyIndex = InvisibleSimObject.Properties.BinarySearch(simulationPropertyModel.PropertyDescriptor.Name);
						if (propertyIndex < 0)
						{
							propertyIndex = ~propertyIndex;
						
							InvisibleSimObject.Unsafe_AddProperty(propertyIndex, SimulationHelpers.CreateSimulationProperty(simulationPropertyModel.PropertyDescriptor, InvisibleSimObject));
						}
					} // for index

					// copy value

					// we try to copy at most once per property
					bool mustMinAgain;
					int step = 0;
					do
					{
						mustMinAgain = false;
						for (int index = 0; index < count; index++)
						{
							SimulationProperty simulationPropertyModel = simulationObject.Properties.Data[index];
							Diagnostics.Assert(simulationPropertyModel != null);

							int propertyIndex = InvisibleSimObject.Properties.BinarySearch(simulationPropertyModel.PropertyDescriptor.Name);
							if (propertyIndex < 0)
							{
								propertyIndex = ~propertyIndex;


								InvisibleSimObject.Unsafe_AddProperty(propertyIndex, SimulationHelpers.CreateSimulationProperty(simulationPropertyModel.PropertyDescriptor, InvisibleSimObject));
							}

							if (simulationPropertyModel.PropertyDescriptor is SimulationPropertyDescriptor_Proportional)
							{
								SimulationProperty_Proportional simPropertySimObjects = InvisibleSimObject.Properties.Data[propertyIndex] as SimulationProperty_Proportional;
								SimulationProperty_Proportional simPropertyModel = simulationPropertyModel as SimulationProperty_Proportional;
								simPropertySimObjects.Ratio = simPropertyModel.Ratio;
							}
							else
							{
								var modeleValue = simulationPropertyModel.Value;
								float localSimValue = InvisibleSimObject.Properties.Data[propertyIndex].ComputedValue;

								if (Math.Abs(modeleValue - localSimValue) < Epsilon)
									continue; // no need to copy

								//set the simulation property value equal to 0 and refresh the simobject to get the data about composition and the default value without simulation descriptor effects
								InvisibleSimObject.Unsafe_SetPropertyBaseValue((string)simulationPropertyModel.Name, 0f);
								InvisibleSimObject.Unsafe_Refresh();

								localSimValue = InvisibleSimObject.Properties.Data[propertyIndex].ComputedValue;

								//calculate the value to set
								var newBaseValue = modeleValue - localSimValue;
								if (Math.Abs(newBaseValue) > Epsilon)
								{
									//set the new value
									InvisibleSimObject.Unsafe_SetPropertyBaseValue((string)simulationPropertyModel.Name, newBaseValue);
									mustMinAgain = true; //an other pass to really copy the min value
								}
							}
						}
						InvisibleSimObject.Unsafe_Refresh();
						step++;
					} while (mustMinAgain && step < count);
				}

				// check
				if (simulationObject.Properties != null)
				{
					InvisibleSimObject.Unsafe_Refresh();

					//check duplication
					for (int index = 0; index < simulationObject.Properties.Count; index++)
					{
						SimulationProperty simulationPropertyModel = simulationObject.Properties.Data[index];
						Diagnostics.Assert(simulationPropertyModel != null);

						StaticString propertyName = simulationPropertyModel.Name;
						var modelValue = simulationObject.Unsafe_GetPropertyValue(propertyName);
						var simValue = InvisibleSimObject.Unsafe_GetPropertyValue(propertyName);

						if ((Math.Abs(modelValue - simValue) > Epsilon))
						{
							if (simulationPropertyModel.PropertyDescriptor.Composition == SimulationPropertyComposition.None)
							{
								Diagnostics.LogError("Simulation object flat duplication failed for property {0}: copied value={1} origin value={2}.", propertyName, simValue, modelValue);
							}
							else
							{
								// Unlike CopyFlat, a mismatch on a known composition is reported as a
								// warning naming that composition.
								Diagnostics.LogWarning("Simulation object flat duplication failed for property {0} because composition {1} is not supported by this function.", propertyName, simulationPropertyModel.PropertyDescriptor.Composition);
	                        }
						}
					} // for index
				}

				return InvisibleSimObject;
			}
			finally
			{
				SimulationObject.Mutex.ReleaseMutex();
			}
		} 
		#endregion
	} 
}
