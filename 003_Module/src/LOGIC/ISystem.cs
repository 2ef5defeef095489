/*
 * Lifecycle contract of three parameterless calls: start, stop and update.
 */
using LOGIC;
using UnityEngine;

namespace LOGIC
{
    public interface ISystem
    {
        void start();

        void stop();

        void update();
    }
}
