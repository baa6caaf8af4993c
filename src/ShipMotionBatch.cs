/*
 * Moves all registered generic ships in one batch on each fixed-update tick. Each tick copies
 * every ship's constant and per-frame info and its transform into native arrays, runs the regular
 * update job over the transforms, waits for it, and then hands each ship its updated info. Native
 * memory is kept between ticks and reallocated only when the ship count changes; it is freed on
 * destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Jobs;
using JalreFen;
using Unity.Collections;
using Unity.Jobs;

public class ShipMotionBatch : Singleton<ShipMotionBatch>, UpdateList.ManualUpdateable
{
	/// <summary>
	/// Index order here ties each ship to its array slots, so the list must not change between
	/// gathering and writing results within a tick.
	/// </summary>
	private List<GenericShipMotionController> m_allGenericShips = new List<GenericShipMotionController>();

	private List<Transform> m_shipTransforms = new List<Transform>();

	private Transform[] m_transformsArray;

	private GenericShipMotionController.ShipInfoConstant[] m_constantInfoArray;

	private GenericShipMotionController.ShipInfo[] m_infoArray;

	/// <summary>
	/// Starts at -1 so the first tick with any ships always allocates.
	/// </summary>
	private int m_currentArraySize = -1;

	private NativeArray<GenericShipMotionController.ShipInfoConstant> m_constantInfoNative;

	private TransformAccessArray m_transformAccessArray;

	private NativeArray<GenericShipMotionController.ShipInfo> m_infoNative;

	/// <summary>
	/// Guards Dispose so native arrays are only freed after they have been created.
	/// </summary>
	private bool m_memoryAllocated;

	public void RegisterShip(GenericShipMotionController gs)
	{
		this.m_allGenericShips.Add(gs);
	}

	public void RemoveShip(GenericShipMotionController gs)
	{
		this.m_allGenericShips.Remove(gs);
	}

	private void Awake()
	{
	}

	private void OnDestroy()
	{
		if (this.m_memoryAllocated)
		{
			this.m_constantInfoNative.Dispose();
			this.m_transformAccessArray.Dispose();
			this.m_infoNative.Dispose();
		}
	}

	private void OnEnable()
	{
		UpdateList.RegisterFixedUpdate(this);
	}

	private void OnDisable()
	{
		UpdateList.DeregisterFixedUpdate(this);
	}

	public void Tick()
	{
		int count = this.m_allGenericShips.Count;
		// With no ships nothing is scheduled, and the arrays from the last size are kept.
		if (count != 0)
		{
			// A change in count, from registering or removing a ship, rebuilds the managed arrays
			// and frees and reallocates the native ones at the new size.
			if (this.m_currentArraySize != count)
			{
				this.m_currentArraySize = count;
				this.m_constantInfoArray = new GenericShipMotionController.ShipInfoConstant[count];
				this.m_infoArray = new GenericShipMotionController.ShipInfo[count];
				this.m_transformsArray = new Transform[count];
				if (this.m_memoryAllocated)
				{
					this.m_constantInfoNative.Dispose();
					this.m_transformAccessArray.Dispose();
					this.m_infoNative.Dispose();
				}
				// Persistent allocation lets these survive across ticks until the next resize or
				// OnDestroy.
				this.m_constantInfoNative = new NativeArray<GenericShipMotionController.ShipInfoConstant>(count, Allocator.Persistent, NativeArrayOptions.ClearMemory);
				this.m_infoNative = new NativeArray<GenericShipMotionController.ShipInfo>(count, Allocator.Persistent, NativeArrayOptions.ClearMemory);
				this.m_transformAccessArray = new TransformAccessArray(count, -1);
				this.m_memoryAllocated = true;
			}
			GenericShipMotionController.DoRegularUpdateJob doRegularUpdateJob = default(GenericShipMotionController.DoRegularUpdateJob);
			doRegularUpdateJob.m_deltaTime = Time.deltaTime;
			for (int i = 0; i < count; i++)
			{
				this.m_constantInfoArray[i] = this.m_allGenericShips[i].GetConstantInfo();
				this.m_infoArray[i] = this.m_allGenericShips[i].GetShipInfo();
				this.m_transformsArray[i] = this.m_allGenericShips[i].GetTransform();
			}
			this.m_constantInfoNative.CopyFrom(this.m_constantInfoArray);
			this.m_infoNative.CopyFrom(this.m_infoArray);
			this.m_transformAccessArray.SetTransforms(this.m_transformsArray);
			doRegularUpdateJob.m_shipInfo = this.m_infoNative;
			doRegularUpdateJob.m_shipInfoConstant = this.m_constantInfoNative;
			// Scheduling over the transform access array lets the job move each ship's transform
			// alongside its info entry at the same index.
			JobHandle dependsOn = doRegularUpdateJob.Schedule(this.m_transformAccessArray, default(JobHandle));
			// Completing at once keeps the tick synchronous: results are read back before Tick
			// returns.
			dependsOn.Complete();
			this.m_infoNative.CopyTo(this.m_infoArray);
			for (int j = 0; j < count; j++)
			{
				// Each ship gets back the entry at its own index, which the job may have changed.
				this.m_allGenericShips[j].SetShipInfoPost(ref this.m_infoArray[j]);
			}
		}
	}
}
