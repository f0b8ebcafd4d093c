/*
 * Keeps global capability levels: Memory and Transparency are fixed once by the static
 * constructor, while CPU can be set at any time and raises CPUCapabilityHasChanged with the old
 * and new level.
 */
using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia
{
    public static class SystemCapability
    {
        public enum Power
        {
            Unknown = 0,
            Low = 1,
            Medium = 2,
            High = 3
        }

        static SystemCapability()
        {
            // systemMemorySize is in megabytes; above 512 gives High, anything else Low, so Memory
            // is never Medium or Unknown.
            if (SystemInfo.systemMemorySize > 512) {
                Memory = Power.High;
            } else {
                Memory = Power.Low;
            }
            Transparency = Power.High;
            // CPU already holds Unknown by default, so this assignment raises no event.
            CPU = Power.Unknown;
        }

        public static event Action<Power, Power> CPUCapabilityHasChanged;
        private static Power currentCPUPower;
        public static Power CPU
        {
            get { return currentCPUPower; }
            set {
                if (value != currentCPUPower) {
                    Power previous = currentCPUPower;
                    currentCPUPower = value;
                    OnCPUCapabilityHasChanged(previous, currentCPUPower);
                }
            }
        }
        public static Power Memory { get; private set; }
        public static Power Transparency { get; private set; }

        private static void OnCPUCapabilityHasChanged(Power pBefore, Power pAfter)
        {
            if (null != CPUCapabilityHasChanged) {
                CPUCapabilityHasChanged(pBefore, pAfter);
            }
        }
    }
}
