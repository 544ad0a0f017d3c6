/*
 * Samples local input and sends it to the network. From 0.1 s after Start, UpdateInput runs every
 * 0.04 s. On a running client it schedules a NetworkInput packet with the mouse world position and
 * the non-zero axes. A static IgnoreInput flag, set by menus, makes every axis read zero.
 * m_lastAxis keeps the last sent axis array for IsInputOutOfSync to compare against.
 */
using UnityEngine;
using BraroTor.Networking;
using BraroTor;
using System.Collections.Generic;
using System;

public class LocalInput : MonoBehaviour {
  private Vector2 m_lastPos = new Vector2();
  private NetworkAxis[] m_lastAxis = new NetworkAxis[0];
  static private bool m_ignoreInput = false;

  // Use this for initialization
  void Start () {
    // An interval of 0.04 s gives 25 samples per second.
    InvokeRepeating("UpdateInput", .1f, 0.04f);
  }

  public Vector2 MousePostion {
    get {
      return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }
  }

  /// <summary>
  /// True when the current axis set differs from the last sent one in length, code or value at any
  /// position. Positions line up because both arrays come from GetAxisState, which walks the enum
  /// in the same order.
  /// </summary>
  public bool IsInputOutOfSync {
    get {
      NetworkAxis[] current = GetAxisState();
      if (current.Length != m_lastAxis.Length)
        return true;
      
      for(int i = 0; i < current.Length; i++) {
        if (current[i].Axis != m_lastAxis[i].Axis || current[i].AxisValue != m_lastAxis[i].AxisValue)
          return true;
      }      
      return false;
    }
  }

  /// <summary>
  /// Codes not handled by the switch fall to the default branch and report 0, so GetAxisState drops
  /// them.
  /// </summary>
  static public NetworkAxis GetAxis(AxisCode code) {
    float value = 0f;

    if (IgnoreInput) {
      return new NetworkAxis((short)code, 0);
    }

    switch (code) {
      case AxisCode.Action0:
        value = Input.GetAxis("Action0");
        break;
      case AxisCode.Action1:
        value = Input.GetAxis("Action1");
        break;
      case AxisCode.Action2:
        value = Input.GetAxis("Action2");
        break;
      case AxisCode.Action3:
        value = Input.GetAxis("Action3");
        break;
      case AxisCode.Horizontal0:
        value = Input.GetAxis("Horizontal");
        break;
      case AxisCode.Vertical0:
        value = Input.GetAxis("Vertical");
        break;
      case AxisCode.Submit:
        value = Input.GetAxis("Submit");
        break;
      case AxisCode.Cancel:
        value = Input.GetAxis("Cancel");
        break;
      default:
        break;
    }

    return new NetworkAxis((short)code, value);
  }

  static public bool IgnoreInput {
    get {
      return m_ignoreInput;
    }
    set {
      m_ignoreInput = value;
    }
  }

  public NetworkAxis[] GetAxisState() {
    List<NetworkAxis> list = new List<NetworkAxis>();
    // Only non-zero axes are kept, so an idle moment yields an empty array and the packet carries
    // only pressed axes.
    foreach (AxisCode code in Enum.GetValues(typeof(AxisCode))) {
      NetworkAxis net = GetAxis(code);
      if (net.AxisValue != 0)
        list.Add(net); 
    }
    return list.ToArray();
  }

  void UpdateInput() {
    // Servers send no input; only clients with a running network loop do.
    if (NetworkLoop.IsRunning && !NetworkObject.IsServer) {
      NetworkLoop.SchedulePacket(new NetworkInput() {
        MousePosition = MousePostion,
        Axis = m_lastAxis = GetAxisState()
      });
      m_lastPos = MousePostion;
    }
  }

  void UpdateMouse() {

  }
}
